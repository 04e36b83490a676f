// Stand-in for Java.Lang.ICharSequence (Mono.Android): a Java character sequence.
using Android.Runtime;

namespace Java.Lang
{
	public interface ICharSequence : IJavaObject
	{
		char CharAt(int index);

		int Length();

		ICharSequence SubSequenceFormatted(int start, int end);

		string ToString();
	}
}
