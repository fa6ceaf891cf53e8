using UnityEngine;

namespace Gravity
{
    /// <summary>
    /// Marks a Quaternion field to be edited as euler angles in the inspector.
    /// </summary>
    public class RotationAttribute : PropertyAttribute
    {
    }
}
