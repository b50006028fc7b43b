/*
 * Reads text from resources embedded in the running assembly. Each public reader builds a resource
 * name from four parts: a looked-up prefix, an optional folder ending in a looked-up separator,
 * the caller's name, and a looked-up suffix. It then passes that name to a private reader, which
 * opens the manifest stream and reads it to the end. Any failure along the way comes back as an
 * empty string rather than an exception. The static helpers each wrap one framework call behind
 * object-typed parameters.
 */
namespace ABi3TdP9tnI2T65SyW
{
internal partial class EmbeddedResourceReader
{
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public string ReadResource(string name, string folder = "")
	{
		string result;
	try
		{
			// A null or empty folder skips the separator step, so the name follows the prefix
			// directly.
			bool hasFolder = !IsNullOrEmpty((object)folder);
			if (hasFolder)
			{
				// The separator is added only when missing, so "a" and "a" plus the separator both
				// give the same resource name.
				bool needsSeparator = !EndsWith((object)folder, GetString(38398));
				if (needsSeparator)
				{
					folder = (string)Concat((object)folder, GetString(38398));
				}
			}
			// A missing resource or any exception while building the name lands in the catch and
			// yields an empty string.
			result = ReadManifestResource((string)Concat(GetString(63420), (object)folder, (object)name, GetString(63436)));
		}
		catch
		{
			result = "";
		}
		return result;
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public string ReadAlternateResource(string name, string folder = "")
	{
		string result;
	try
		{
			bool hasFolder = !IsNullOrEmpty((object)folder);
			if (hasFolder)
			{
				bool needsSeparator = !EndsWith((object)folder, GetString(38398));
				if (needsSeparator)
				{
					folder = (string)Concat((object)folder, GetString(38398));
				}
			}
			// Follows the same steps as ReadResource, but with a different prefix and suffix id,
			// so it addresses another set of resource names.
			result = ReadManifestResource((string)Concat(GetString(63448), (object)folder, (object)name, GetString(59994)));
		}
		catch
		{
			result = "";
		}
		return result;
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private string ReadManifestResource(string resourceName)
	{
		string result;
		try
		{
			System.Reflection.Assembly assembly = (System.Reflection.Assembly)GetExecutingAssembly();
			// An unknown resource name makes GetManifestResourceStream return null, so the
			// StreamReader constructor throws and the catch returns an empty string.
			System.IO.StreamReader reader = new System.IO.StreamReader((System.IO.Stream)GetResourceStream((object)assembly, (object)resourceName));
			string text = (string)ReadToEnd((object)reader);
			Close((object)reader);
			// The text is returned only after the reader has been closed.
			result = text;
		}
		catch
		{
			result = "";
		}
		return result;
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public EmbeddedResourceReader()
	{
		// InitializeRuntime runs first, then the second call, which receives this instance.
		InitializeRuntime();
		nIEXE8PBo2x77ldMjZQP((object)this);
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsNullOrEmpty(object value)
	{
		return string.IsNullOrEmpty((string)value);
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetString(int id)
	{
		// Text is fetched by numeric id from another class; id 38398 serves both the folder check
		// and the append in each reader.
		return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool EndsWith(object value, object suffix)
	{
		return ((string)value).EndsWith((string)suffix);
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object Concat(object first, object second)
	{
		return string.Concat((string)first, (string)second);
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object Concat(object first, object second, object third, object fourth)
	{
		return string.Concat((string)first, (string)second, (string)third, (string)fourth);
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetExecutingAssembly()
	{
		return System.Reflection.Assembly.GetExecutingAssembly();
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetResourceStream(object assembly, object resourceName)
	{
		return ((System.Reflection.Assembly)assembly).GetManifestResourceStream((string)resourceName);
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object ReadToEnd(object reader)
	{
		return ((System.IO.TextReader)reader).ReadToEnd();
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void Close(object reader)
	{
		((System.IO.TextReader)reader).Close();
	}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void InitializeRuntime()
	{
		HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
	}
}
}
