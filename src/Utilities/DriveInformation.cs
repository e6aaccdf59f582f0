using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security;
using System.Globalization;
using System.Diagnostics;

using Allemex.NativeMethods;

namespace Allemex.Utilities
{
	/// <summary>
	/// General Utility class for working with drives.
	/// </summary>
	public static class DriveInformation
	{
		/// <summary>
		/// Filled lazily by GetSystemDirectory. Once an entry is added, it is returned for the rest
		/// of the process even if the folder later changes.
		/// </summary>
		static private Dictionary<Environment.SpecialFolder, String> m_systemDirectories = new Dictionary<Environment.SpecialFolder, String>();

		/// <summary>
		/// Determines whether the first specified path is exclusively a child folder of the second specified path.
		/// </summary>
		/// <param name="childDirectory">The potential child directory.</param>
		/// <param name="parentDirectory">The potential parent directory.</param>
		/// <returns><c>true</c> if the first specified path is exclusively a child of the second; otherwise, <c>false</c>.</returns>
		public static bool IsChildDirectoryOf(String childDirectory, String parentDirectory)
		{
			if (childDirectory == null)
			{
				throw new ArgumentNullException("childDirectory");
			}
			if (parentDirectory == null)
			{
				throw new ArgumentNullException("parentDirectory");
			}
			int len = parentDirectory.Length;
			char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			// The child must go on past the parent with a folder of its own: /data/photos2 and
			// /data/photos/ are not children of /data/photos.
			if (childDirectory.TrimEnd(separators).Length > len)
			{
				if (General.SafeCompareStrings(parentDirectory, childDirectory.Substring(0, len), true)
					&& (parentDirectory.TrimEnd(separators).Length < len || Array.IndexOf(separators, childDirectory[len]) >= 0))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes the specified file attribute(s).
		/// </summary>
		/// <param name="fileName">The name of the file to remove the attribute(s) from.</param>
		/// <param name="attributes">The attribute(s) to remove.</param>
		/// <returns><c>true</c> if the file exists; otherwise <c>false</c>.</returns>
		public static bool RemoveFileAttributes(String fileName, FileAttributes attributes)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0)
			{
				throw new ArgumentOutOfRangeException("fileName");
			}
			// A missing file returns false without touching anything. Exceptions from reading or
			// writing attributes are not caught.
			if (File.Exists(fileName))
			{
				FileAttributes currentAttributes = File.GetAttributes(fileName);
				// Attributes are only written when at least one requested flag is set, but true is
				// still returned when nothing changed.
				if ((currentAttributes & attributes) > 0)
				{
					currentAttributes &= ~attributes;
					File.SetAttributes(fileName, currentAttributes);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Increments the file name by incrementing a number added to the end of the file name.
		/// </summary>
		/// <param name="fileName">The file name to increment.</param>
		/// <returns>A file name that ends with "_1", "_2", "_3", and so on.</returns>
		public static String IncrementFileName(String fileName)
		{
			int incrementNumber = 0;
			String incrementFileName = fileName;
			// break apart the file name so we can put the "_INC" before the period
			String directory = Path.GetDirectoryName(fileName);
			String fileWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
			String fileExtension = Path.GetExtension(fileName);
			directory = Path.Combine(directory, fileWithoutExtension);

			// A name that does not exist yet is returned unchanged. Otherwise numbering starts at
			// 1: with report.txt and report_1.txt present, C:\a\report.txt becomes
			// C:\a\report_2.txt.
			while (File.Exists(incrementFileName))
			{
				incrementNumber++;
				incrementFileName = string.Format(CultureInfo.CurrentUICulture, "{0}_{1}{2}", directory, incrementNumber, fileExtension);
			}

			return incrementFileName;
		}

		/// <summary>
		/// Increments the file name using a specific increment number added to the end of the file name.
		/// </summary>
		/// <param name="fileName">The file name to increment.</param>
		/// <param name="incrementNumber">The value added to the end of the file name.</param>
		/// <returns>A file name that ends with the specified increment number.</returns>
		public static String IncrementFileName(String fileName, int incrementNumber)
		{
			String incrementFileName = fileName;
			// break apart the file name so we can put the "_INC" before the period
			String directory = Path.GetDirectoryName(fileName);
			String fileWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
			String fileExtension = Path.GetExtension(fileName);
			directory = Path.Combine(directory, fileWithoutExtension);

			// No existence check here: report.txt with 7 gives report_7.txt whether or not that
			// file exists.
			incrementFileName = string.Format(CultureInfo.CurrentUICulture, "{0}_{1}{2}", directory, incrementNumber, fileExtension);

			return incrementFileName;
		}

		/// <summary>
		/// Invokes the Windows shell to display the file properties dialog for the specified file.
		/// </summary>
		/// <param name="hwnd">The window handle that is used as the parent window for the dialog box.</param>
		/// <param name="fullPath">The full path of the file that whose properties to display.</param>
		public static void ShowFileProperties(IntPtr hwnd, String fullPath)
		{
			Shell32.SHELLEXECUTEINFO info = new Shell32.SHELLEXECUTEINFO();
			info.cbSize = Marshal.SizeOf(info);
			// The properties verb is a shell context-menu verb, which is why SEE_MASK_INVOKEIDLIST
			// is set below. cbSize must hold the structure size for the call to be accepted.
			info.lpVerb = "properties";
			info.lpFile = fullPath;

			// SW_SHOW
			info.nShow = 5;

			// SEE_MASK_INVOKEIDLIST (12) 
			info.fMask = 12;
			info.hwnd = hwnd;

			bool worked = Shell32.ShellExecuteEx(ref info);

			// Failure is only traced. The caller gets no sign that the dialog was not shown.
			if (worked == false)
			{
				int error = Marshal.GetLastWin32Error();

				Helpers.Tracer.TraceEvent(TraceEventType.Warning, 0, "ShellExecuteEx error returned ({0})", error);
			}
		}

		/// <summary>
		/// Gets the system directory for the specified <see cref="Environment.SpecialFolder"/>.
		/// </summary>
		/// <param name="folder">One of the <see cref="Environment.SpecialFolder"/> values.</param>
		/// <returns>The path of the specified system directory.</returns>
		public static String GetSystemDirectory(Environment.SpecialFolder folder)
		{
			String result = string.Empty;

			if (m_systemDirectories.TryGetValue(folder, out result))
			{
				return result;
			}

			// MyComputer has no file system path of its own, so the parent of the System folder is
			// used, e.g. C:\Windows\System32 gives C:\Windows. A path without a backslash is kept
			// as is.
			if (folder == Environment.SpecialFolder.MyComputer)
			{
				result = Environment.GetFolderPath(Environment.SpecialFolder.System);
				// get parent directory of system directory
				int lastIndex = result.LastIndexOf('\\');
				if (lastIndex > -1)
				{
					result = result.Substring(0, lastIndex);
				}
			}
			else
			{
				result = Environment.GetFolderPath(folder);
			}

			m_systemDirectories.Add(folder, result);
			return result;
		}

		/// <summary>
		/// Gets the drive label for the specified drive letter.
		/// </summary>
		/// <param name="driveLetter">The drive letter.</param>
		/// <returns>The label of the specified drive.</returns>
		public static String GetDriveLabel(String driveLetter)
		{
			if (driveLetter == null)
			{
				throw new ArgumentNullException("driveLetter");
			}
			if (driveLetter.Length == 0)
			{
				throw new ArgumentOutOfRangeException("driveLetter");
			}
			// DriveInfo accepts a letter such as C or a root such as C:\, and throws for anything
			// else.
			DriveInfo driveInfo = new DriveInfo(driveLetter);
			return GetDriveLabel(driveInfo);
		}

		/// <summary>
		/// Gets the drive label for the specified drive.
		/// </summary>
		/// <param name="driveInfo">The drive info representing the drive.</param>
		/// <returns>The label of the specified drive.</returns>
		public static String GetDriveLabel(DriveInfo driveInfo)
		{
			if (driveInfo == null)
			{
				throw new ArgumentNullException("driveInfo");
			}
			// VolumeLabel is only read on a ready drive. An empty label falls through to a generic
			// name by drive type.
			if (driveInfo.IsReady)
			{
				if (driveInfo.VolumeLabel.Length > 0)
				{
					return driveInfo.VolumeLabel;
				}
			}

			// Fixed, Unknown and NoRootDirectory drives all end up as Local Drive.
			switch (driveInfo.DriveType)
			{
				case DriveType.CDRom:
					return "CD Rom";
				case DriveType.Network:
					return "Network";
				case DriveType.Ram:
					return "RAM Drive";
				case DriveType.Removable:
					return "Removable";
			}
			return "Local Drive";
		}

		/// <summary>
		/// Gets the file size in a human readable format.
		/// </summary>
		/// <param name="space">The integer representing a file space.</param>
		/// <returns>A human readable string representing the specified space.</returns>
		public static String SpaceAsString(Int32 space)
		{
			// Widened unchanged, so negative values fall into the bytes branch.
			return SpaceAsString(Convert.ToInt64(space));
		}

		/// <summary>
		/// Gets the file size in a human readable format.
		/// </summary>
		/// <param name="space">The Int64 representing a file space.</param>
		/// <returns>A human readable string representing the specified space.</returns>
		public static String SpaceAsString(Int64 space)
		{
			if (space < 1024)
			{
				return string.Format(CultureInfo.CurrentUICulture, "{0} bytes", space);
			}
			// Each branch has its own divisor: 1,536 bytes gives 1536/1024 = 1.50 kb, and
			// 2,048,000 bytes gives 2,048,000/1,024,000 = 2.00 MB.
			if (space < 1024000)
			{
				return string.Format(CultureInfo.CurrentUICulture, "{0,5:F} kb", space / 1024f);
			}
			if (space < 1024000000)
			{
				return string.Format(CultureInfo.CurrentUICulture, "{0,1:F} MB", space / 1024000f);
			}
			else
			{
				return string.Format(CultureInfo.CurrentUICulture, "{0,1:F} GB", space / 1000000000f);
			}
		}

		/// <summary>
		/// Determines whether the specified drive is ready to be accessed.
		/// </summary>
		/// <param name="driveLetter">A valid drive letter (e.g "C").</param>
		/// <returns><c>true</c> if the specified drive is ready; otherwise, <c>false</c>.</returns>
		public static bool IsDeviceReady(String driveLetter)
		{
			// Suppresses the system error dialog that touching an empty removable drive would
			// otherwise raise. The previous mode is restored in finally whatever the outcome.
			uint oldmode = Kernel32.SetErrorMode((uint)Kernel32.SEM.SEM_FAILCRITICALERRORS);
			// Listing the path is the readiness probe. Only an IOException counts as not ready;
			// any other exception reaches the caller.
			try
			{
				// A bare letter such as C names the drive's root, C:\.
				Directory.GetDirectories(driveLetter.Length == 1 ? driveLetter + ":\\" : driveLetter);
				// OK, ready
				return true;
			}
			catch (IOException)
			{
				// The drive is not ready.
			}
			finally
			{
				// Restore whatever mode we started with.
				Kernel32.SetErrorMode(oldmode);
			}
			return false;
		}
	}
}
