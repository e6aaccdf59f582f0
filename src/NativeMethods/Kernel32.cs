using System;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Text;

namespace Allemex.NativeMethods
{
	/// <summary>
	/// Raw kernel32 imports; the unsigned types in the signatures make this class
	/// non-CLS-compliant.
	/// </summary>
	[CLSCompliant( false )]
	public class Kernel32
	{
		
		/// <summary>
		/// Returns the number of characters stored in aPath, or zero on failure; aCapacity should
		/// not exceed the StringBuilder's capacity.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="QueryDosDevice", CharSet=CharSet.Auto)]
		public static extern int QueryDosDevice(string aName, [Out] System.Text.StringBuilder aPath, int aCapacity);
		
		/// <summary>
		/// Returns the previous mode, so a caller can restore it afterwards.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="SetErrorMode")]
		public static extern UInt32 SetErrorMode(UInt32 uMode);

		/// <summary>
		/// Flags for SetErrorMode, combined with bitwise OR.
		/// </summary>
		public enum SEM 
		{
			SEM_FAILCRITICALERRORS      =0x0001,
			SEM_NOGPFAULTERRORBOX       =0x0002,
			SEM_NOALIGNMENTFAULTEXCEPT  =0x0004,
			SEM_NOOPENFILEERRORBOX      =0x8000
		};


		/// <summary>
		/// Declared without SetLastError, so the runtime does not keep the last Win32 error for
		/// this call. It returns the number of characters written, or zero on failure.
		/// </summary>
		[DllImport("kernel32")]
		public static extern int FormatMessage(
			int dwFlags, 
			IntPtr lpSource, 
			int dwMessageId, 
			int dwLanguageId, 
			StringBuilder lpBuffer, 
			uint nSize, 
			int argumentsLong);

		/// <summary>
		/// Winbase.h
		/// Call GetLastError() to get more information about what went wrong if call returns false.
		/// </summary>
		/// <param name="RootPathName">
		/// The root directory of the volume to be checked.
		/// ("C:\\")
		/// </param>
		/// <param name="VolumeNameBuffer">
		/// The address of a string buffer that receives the name of a specified volume.
		/// </param>
		/// <param name="VolumeNameSize">
		/// The length, in characters, of the buffer pointed to by the lpVolumeNameBuffer parameter. 
		/// This parameter is ignored if the volume name buffer is not supplied.
		/// </param>
		/// <param name="VolumeSerialNumber">
		/// The address of a variable that receives the volume serial number. 
		/// </param>
		/// <param name="MaximumComponentLength">
		/// The address of a variable that receives the maximum length, in characters, of a file name component
		/// supported by the specified file system.        
		/// </param>
		/// <param name="FileSystemFlags">
		/// The address of a variable that receives flags associated with the specified file system.
		/// </param>
		/// <param name="FileSystemNameBuffer">
		/// The address of a string buffer for the file system name. 
		/// </param>
		/// <param name="nFileSystemNameSize">
		/// The length, in characters, of the file system name buffer pointed to by lpFileSystemNameBuffer.
		/// </param>
		/// <returns>
		/// True if all the information is valid. If one of the requested pieces of information is not valid,
		/// the return value is FALSE. Use GetLastError to get better error information.
		/// </returns>
		[ DllImport( "Kernel32.dll",  // Winbase.h
			 SetLastError=true,
			 CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool GetVolumeInformation
		(
			string RootPathName,
			StringBuilder VolumeNameBuffer,   
			int VolumeNameSize,
			out int VolumeSerialNumber,       
			out int MaximumComponentLength,   
			out int FileSystemFlags,        
			StringBuilder FileSystemNameBuffer,        
			int nFileSystemNameSize    
			);

		// According to MSDN FindFirstFile is a macro that calls either
		// FindFirstFileA (ASCII version) or FindFirstFileW (UNICODE version).
		//
		// If FindFirstFile fails then the return value is INVALID_HANDLE_VALUE.


		/// <summary>
		/// See Win32's WIN32_FIND_DATA.
		/// </summary>
		[Serializable()]
        [global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        [global::System.Runtime.InteropServices.BestFitMapping(false)]
        public class WIN32_FIND_DATA
		{
			/// <summary>
			/// Field order and sizes must follow the native WIN32_FIND_DATA exactly. It is a class,
			/// so it is passed by reference, which is why the parameters below are marked In, Out.
			/// </summary>
			public int    dwFileAttributes;
			/// <summary>
			/// Each FILETIME is split into its low and high 32-bit halves.
			/// </summary>
			public int    ftCreationTime_dwLowDateTime;
			public int    ftCreationTime_dwHighDateTime;
			public int    ftLastAccessTime_dwLowDateTime;
			public int    ftLastAccessTime_dwHighDateTime;
			public int    ftLastWriteTime_dwLowDateTime;
			public int    ftLastWriteTime_dwHighDateTime;
			public int    nFileSizeHigh;
			public int    nFileSizeLow;
			public int    dwReserved0;
			public int    dwReserved1;
			/// <summary>
			/// 260 is MAX_PATH; ByValTStr makes this an inline fixed buffer of that many
			/// characters, in the character set chosen by CharSet.Auto.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst=260 )]
			public string cFileName;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst=14 )]
			public string cAlternateFileName;
		}

		/// <summary>
		/// The value FindFirstFile returns on failure; compare results with this, not with
		/// IntPtr.Zero.
		/// </summary>
		public static IntPtr  INVALID_HANDLE_VALUE = new IntPtr(-1);

		/// <summary>
		/// A handle returned here must be closed with FindClose when the search ends.
		/// </summary>
		[DllImport( "kernel32.dll", 
			SetLastError=true, 
			CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern IntPtr FindFirstFile
		(
			string           pFileName,  // Address of name of file to search for.
			[In, Out]
			WIN32_FIND_DATA  pFindFileData  // Address of returned information.
		);

		/// <summary>
		/// MSDN 
		/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/fs/findnextfile.asp
		/// 
		/// See also MSDN for information on FindNextFile.
		/// 
		/// Win32 header file Winbase.h defines FindNextFile as a macro which
		/// calls either FindNextFileA (ASCII version) or FindNextFileW (UNICODE version).
		/// </summary>
		/// <param name="hndFindFile">
		/// Handle of search. Value was returned by a previously call to FindFirstFile.
		/// </param>
		/// <param name="lpFindFileData">Caller's allocated WIN32_FIND_DATA structure.</param>
		/// <returns>
		/// If find operation is successful then the return value is true and the
		/// parameter "lpFindFileData" specifies the name of an object 
		/// found that matches the name specified in the corresponding FindFirstFile function.
		/// 
		/// False. No matching files can be found. GetLastError returns the error value ERROR_NO_MORE_FILES.
		/// False. The function fails if the hFindFile parameter is not a valid search handle value or
		/// all of the fields in that structure are not set correctly.
		/// </returns>
		
		[DllImport( "kernel32.dll", 
			SetLastError=true, 
			CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool FindNextFile
		(
			IntPtr hndFindFile,     // Handle of search. Value was returned by a previously call to FindFirstFile.
			[ In, Out ] 
			WIN32_FIND_DATA         lpFindFileData // Pointer to caller's allocated WIN32_FIND_DATA structure buffer.
		);
	
	


}
}
