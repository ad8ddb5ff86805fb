/*
 * UI state component whose enter and exit only call the base class.
 */
namespace UI.ClothesConstructor
{
  public class ClothesConstructorUI : UIStateComponent
  {
    public override void OnEnter()
    {
      base.OnEnter();
    }

    public override void OnExit()
    {
      base.OnExit();
    }
  }
}
