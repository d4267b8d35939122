/*
 * Builds "Prefix::Name" labels: a string argument is the prefix itself, otherwise the object's
 * runtime type name, or "?" for null.
 */
using System;
using System.Runtime.CompilerServices;

public static class MethodNameHelper {
	public static string CallerMemberName(object obj, [CallerMemberName] string memberName = "") {
		return (obj is string s ? s : obj?.GetType().Name ?? "?") + "::" + memberName;
	}

	public static string ExceptionName(object obj, Exception exc) {
		return (obj is string s ? s : obj?.GetType().Name ?? "?") + "::" + exc.GetType().Name;
	}
}
