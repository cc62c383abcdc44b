/*
 * Decides whether the current call chain includes an assembly permitted to use this one. Permitted
 * entries are name-and-token patterns, a built-in list plus tokens from instances of this
 * attribute on the executing assembly, kept in one shared dictionary whose bool marks whether the
 * entry may also match this assembly's own frames. The first successful setup freezes that
 * dictionary; each check then walks the stack testing frame assemblies against the entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

[global::System.AttributeUsage(global::System.AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
internal sealed class SpreadLicenseAttribute : Attribute
{
	//fields
	private static readonly List<string> assembliesList =
		new List<string>()
		{
			"FarPoint.Win.Spread;PublicKeyToken=327c3516b1b18457",
			"FarPoint.Win.Spread;PublicKeyToken=a5fa960294d899e7",
			"GrapeCity.Spreadsheet.WinForms;PublicKeyToken=327c3516b1b18457",
			"GrapeCity.Spreadsheet.WinForms;PublicKeyToken=a5fa960294d899e7",
			"GrapeCity.Win.Spread;PublicKeyToken=327c3516b1b18457",
			"GrapeCity.Win.Spread;PublicKeyToken=a5fa960294d899e7",
			"FarPoint.SpreadDesigner;PublicKeyToken=327c3516b1b18457",
			"FarPoint.SpreadDesigner;PublicKeyToken=a5fa960294d899e7"
		};

	/// <summary>
	/// Stays null until attributes are found; once set it is the same dictionary object as
	/// _assemblyTokensFromAttributes, and both setup methods return at once.
	/// </summary>
	private static IDictionary<string, bool> _assemblyTokensToFeature = null;

	private static readonly IDictionary<string, bool> _assemblyTokensFromAttributes = new Dictionary<string, bool>();

	//assembly is the only target to be attributed.
	public SpreadLicenseAttribute(params string[] assemblyTokens)
	{
		// Runs when GetCustomAttributes instantiates the attribute; tokens are stored as false,
		// overwriting true for a name already present, so they never match this assembly's frames.
		foreach (string assemblyToken in assemblyTokens)
		{
			_assemblyTokensFromAttributes[assemblyToken] = false;
		}
	}

	private static IDictionary<string, bool> _AssemblyTokensFromAttributes
	{
		get
		{
			return _assemblyTokensFromAttributes;
		}
	}

	internal static bool IsAuthorizedCaller()
	{
		// Order matters: built-in entries are marked true first, then reading the attributes runs
		// their constructors, which add their tokens as false.
		FilterUseableAssemblies();
		AcquireFullTokens();

		// With no attributes on the assembly the dictionary is never published, so the result is
		// false and setup repeats on the next call.
		if (_assemblyTokensToFeature == null || _assemblyTokensToFeature.Count == 0)
			return false;

		//retrieve this assembly's each part.
		string thisAssemblyQualifiedName = Assembly.GetExecutingAssembly().FullName;

		if (string.IsNullOrEmpty(thisAssemblyQualifiedName))
			return false;

		//also retrieve his KeyTokenString
		string thisAssemblyToken = GetTokenString(thisAssemblyQualifiedName);
		if (string.IsNullOrEmpty(thisAssemblyToken))
			return false;


		// The trace includes this method's own frame, from this assembly; entries marked false
		// ignore such frames.
		StackFrame[] stackTrace = new StackTrace().GetFrames();
		if (stackTrace == null || stackTrace.Length == 0)
			return false;

		var result = stackTrace.Any(stackFrame => CheckStackFrame(stackFrame, thisAssemblyQualifiedName, thisAssemblyToken));
		return result;
	}

	private static void FilterUseableAssemblies()
	{
		if (_assemblyTokensToFeature != null)
			return;

		foreach (string asmName in assembliesList)
		{
			_AssemblyTokensFromAttributes[asmName] = true;
		}
	}

	private static void AcquireFullTokens()
	{
		if (_assemblyTokensToFeature != null)
			return;

		SpreadLicenseAttribute[] attrs = null;
		try
		{
			attrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SpreadLicenseAttribute), false) as SpreadLicenseAttribute[];
		}
		catch
		{ }

		if (attrs == null || attrs.Length == 0)
			return;

		if (_AssemblyTokensFromAttributes.Count == 0)
			return;

		_assemblyTokensToFeature = _AssemblyTokensFromAttributes;
	}

	private static bool CheckStackFrame(StackFrame stackFrame, string thisAssemblyQualifiedName, string thisAssemblyToken)
	{
		string stackFrameAssemblyQualifiedName = GetStackFrameQualifiedFullName(stackFrame);
		if (string.IsNullOrEmpty(stackFrameAssemblyQualifiedName))
			return false;

		string stackFrameAssemblyToken = GetTokenString(stackFrameAssemblyQualifiedName);
		if (string.IsNullOrEmpty(stackFrameAssemblyToken))
			return false;

		bool isThisAssembly = string.Equals(stackFrameAssemblyQualifiedName, thisAssemblyQualifiedName) &&
							  string.Equals(stackFrameAssemblyToken, thisAssemblyToken);

		var result = _assemblyTokensToFeature.Any(token => CheckAssmeblyToken(token.Key,
																			   stackFrameAssemblyQualifiedName,
																			   isThisAssembly,
																			   token.Value));
		return result;
	}

	private static string GetStackFrameQualifiedFullName(StackFrame stackFrame)
	{
		try
		{
			MethodBase methodBase = stackFrame.GetMethod();
			if (methodBase == null)
				return null;

			Type type = methodBase.ReflectedType;
			if (type == null)
				return null;

			Assembly stackAssembly = type.Assembly;
			if (stackAssembly == null)
				return null;

			return stackAssembly.FullName;
		}
		catch
		{ }

		return null;
	}

	private static string GetTokenString(string assemblyFullName)
	{
		// Returns the text from the last PublicKeyToken= to the end, e.g. "A, Culture=neutral,
		// PublicKeyToken=abc" yields "PublicKeyToken=abc"; null when the marker is absent.
		int resultIdx = assemblyFullName.LastIndexOf("PublicKeyToken=", StringComparison.OrdinalIgnoreCase);
		if (resultIdx == -1)
			return null;

		return assemblyFullName.Substring(resultIdx);
	}

	/// <summary>
	/// Splits the entry on ';' and requires each part to occur, ignoring case, after the end of the
	/// previous one: "A;PublicKeyToken=t" matches "A, Culture=neutral, PublicKeyToken=t", but not a
	/// name where the token comes first.
	/// </summary>
	private static bool CheckAssmeblyToken(string compareTokenString, string stackFrameAssemblyFullName, bool thisAssemblyStackFrame, bool isThisAssemblyTarget)
	{
		if (thisAssemblyStackFrame && isThisAssemblyTarget == false)
			return false;

		var tokens = compareTokenString.Split(';');
		if (tokens == null && tokens.Length == 0)
			return false;

		int position = 0;
		foreach (var token in tokens)
		{
			position = stackFrameAssemblyFullName.IndexOf(token, position, StringComparison.OrdinalIgnoreCase);
			if (position == -1)
				break;

			position += token.Length;
		}
		return position >= 0;
	}
}
