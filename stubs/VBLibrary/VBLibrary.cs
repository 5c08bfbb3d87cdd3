// Stand-in for the VB6 support library (namespace VBLibrary), which no package registry serves.
// It holds only the members that CRCfgMgr80 calls, and hands their work on to the Visual Basic
// runtime (Microsoft.VisualBasic).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace VBLibrary
{
	/// <summary>Marks a class converted from VB6 with its VB6 name; nothing reads it.</summary>
	public sealed class VB6ObjectAttribute : Attribute
	{
		public VB6ObjectAttribute(string name)
		{
		}
	}

	public static class VisualBasic6_Support
	{
		/// <summary>Nothing needs to be set up before the Visual Basic runtime is used.</summary>
		public static void EnsureVB6LibraryInitialization()
		{
		}
	}

	public static class VB6Methods
	{
		public static int Len6(string Expression)
		{
			return Strings.Len(Expression);
		}

		/// <summary>A library has no window loop to pump, so there is nothing to do.</summary>
		public static void DoEvents6()
		{
		}

		public static string Dir6(string PathName, FileAttribute Attributes)
		{
			return FileSystem.Dir(PathName, Attributes);
		}
	}

	public static class VB6VariantMethods
	{
		public static object Chr6(int CharCode)
		{
			return Strings.Chr(CharCode).ToString();
		}
	}

	public static class VB6FileMethods
	{
		// File numbers whose last FileGet6 could not read the whole array.
		private static readonly HashSet<int> mFimArquivo = new HashSet<int>();

		/// <summary>Only the range 0 (file numbers 1 to 255) is asked for.</summary>
		public static int FreeFile6(int RangeNumber)
		{
			return FileSystem.FreeFile();
		}

		public static void FileOpen6(int FileNumber, string FileName, OpenMode Mode, OpenAccess Access, OpenShare Share, int RecordLength)
		{
			FileSystem.FileOpen(FileNumber, FileName, Mode, Access, Share, RecordLength);
			mFimArquivo.Remove(FileNumber);
		}

		public static long LOF6(int FileNumber)
		{
			return FileSystem.LOF(FileNumber);
		}

		/// <summary>
		/// False until a FileGet6 is unable to read the whole array, as in Visual Basic.
		/// </summary>
		public static bool EOF6(int FileNumber)
		{
			return mFimArquivo.Contains(FileNumber);
		}

		/// <summary>
		/// Reads the array at RecordNumber (1-based byte position); where fewer bytes are left
		/// than the array holds, it reads what is left into the start of the array.
		/// </summary>
		public static void FileGet6<T>(int FileNumber, ref T[] Value, long RecordNumber, bool ArrayIsDynamic, bool StringIsFixedLength)
		{
			long restante = (FileSystem.LOF(FileNumber) - RecordNumber + 1) / Marshal.SizeOf(typeof(T));
			if (restante < Value.Length)
			{
				mFimArquivo.Add(FileNumber);
			}
			if (restante <= 0)
			{
				return;
			}
			Array parte = restante < Value.Length ? Array.CreateInstance(typeof(T), (int)restante) : Value;
			FileSystem.FileGet(FileNumber, ref parte, RecordNumber, ArrayIsDynamic, StringIsFixedLength);
			if (parte != Value)
			{
				Array.Copy(parte, Value, parte.Length);
			}
		}

		public static void FilePut6<T>(int FileNumber, T[] Value, long RecordNumber, bool ArrayIsDynamic, bool StringIsFixedLength)
		{
			FileSystem.FilePut(FileNumber, Value, RecordNumber, ArrayIsDynamic, StringIsFixedLength);
		}

		public static void FileClose6(params int[] FileNumbers)
		{
			FileSystem.FileClose(FileNumbers);
			mFimArquivo.ExceptWith(FileNumbers);
		}
	}
}
