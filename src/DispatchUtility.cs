/*
 * Extension overloads that call a delegate with zero to four arguments only when it is non-null. A
 * caller can raise a possibly empty event with one call instead of a null check each time.
 */
using System;

public static class DispatchUtility
{
	public static void Dispatch(this Action action) {
		if (action != null) {
			action();
		}
	}

	public static void Dispatch<T0>(this Action<T0> action, T0 value0) {
		if (action != null) {
			action(value0);
		}
	}

	public static void Dispatch<T0,T1>(this Action<T0,T1> action, T0 value0, T1 value1) {
		if (action != null) {
			action(value0, value1);
		}
	}

	public static void Dispatch<T0,T1,T2>(this Action<T0,T1,T2> action, T0 value0, T1 value1, T2 value2) {
		if (action != null) {
			action(value0, value1, value2);
		}
	}

	public static void Dispatch<T0,T1,T2,T3>(this Action<T0,T1,T2,T3> action, T0 value0, T1 value1, T2 value2, T3 value3) {
		if (action != null) {
			action(value0, value1, value2, value3);
		}
	}
}
