/*
 * Exposes Registry.Services as a property marked for inspection.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegistryViewer : MonoBehaviour
{
    [InspectedProperty]
    IEnumerable<object> Services { get { return Registry.Services; } }
}
