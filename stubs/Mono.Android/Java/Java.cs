// Stands in for the Java.Lang and Java.IO bindings of Mono.Android: the members the app calls, over .NET types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public void Dispose()
		{
			// Only runs the virtual Dispose; there is no Java peer to release.
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public interface ICharSequence : IEnumerable<char>
	{
		char CharAt(int index);
		int Length();
		string ToString();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string _Value;

		public String(string value)
		{
			_Value = value ?? "";
		}

		public char CharAt(int index) => _Value[index];
		public int Length() => _Value.Length;
		public override string ToString() => _Value;
		public IEnumerator<char> GetEnumerator() => _Value.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public static class CharSequence
	{
		public static ICharSequence[] ArrayFromStringArray(string[] val) => Array.ConvertAll(val, s => (ICharSequence)new String(s));
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string pathname)
		{
			AbsolutePath = System.IO.Path.GetFullPath(pathname);
		}

		public string AbsolutePath { get; }

		public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
	}
}
