/*
 * Hides every Targets object while the unblock service reports unlocked and shows them otherwise,
 * polling that flag each frame and reapplying only when it changes.
 */
using UnityEngine;

public class LockOnBlocked : MonoBehaviour
{
    public Transform[] Targets;
    [FromRegistry] private UnblockCheckService unblockCheckService;
    private bool _currentState;

    private void Start()
    {
        Resolver.Resolve(this);
    }

    private void OnEnable()
    {
        // Before the first Update, _currentState is false, so the targets start shown.
        Show(_currentState);
    }

    private void Update()
    {
        if (_currentState != unblockCheckService.IsUnlocked)
        {
            _currentState = unblockCheckService.IsUnlocked;
            Show(_currentState);
        }
    }

    public void Show(bool state)
    {
        foreach (var t in Targets)
        {
            t.gameObject.SetActive(!state);
        }
    }
}
