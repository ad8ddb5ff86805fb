// Stand-in for the Unity engine (UnityEngine.Gizmos, GUI, Android bridge, attributes, KeyCode, TextAnchor): plain
// stand-ins; Gizmos records the lines drawn, the Android bridge answers default values (there is no device).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Gizmos
	{
		// Stand-in-only: every line drawn, with the colour set at the time.
		public static readonly List<(Vector3 from, Vector3 to, Color color)> DrawnLines = new List<(Vector3, Vector3, Color)>();

		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) => DrawnLines.Add((from, to, color));
	}

	/// <summary>
	/// DrawTexture and Label draw nothing here, unlike Unity's GUI, which draws them when called
	/// from OnGUI.
	/// </summary>
	public class GUI
	{
		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}

	public sealed class GUIStyle
	{
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) => IntPtr.Zero;
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) => 0;
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) => default(ReturnType);
		public FieldType GetStatic<FieldType>(string fieldName) => default(FieldType);

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}
