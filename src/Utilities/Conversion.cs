using System;
using System.Globalization;
using System.Text;

namespace Allemex.Utilities
{
	/// <summary>
	/// General class for <see cref="Byte"/>, <see cref="String"/> conversion.
	/// </summary>
	public static class Conversion
	{
		/// <summary>
		/// Converts the specifed binary array to its string hexadecimal representation.
		/// </summary>
		/// <param name="data">The binary array to convert.</param>
		/// <param name="alignment">Sets the alignment for a pad character. 
		/// eg: if alignment = 2 then a <see cref="String"/> will be inserted after every 2 hex bytes.</param>
		/// <param name="padCharacter">The character to use as the pad character.
		/// This is used to align and separate hex values.</param>
		/// <returns>The string representation of the specified binary data.</returns>
		public static String BinaryToHexString(byte[] data, int alignment, char padCharacter)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			StringBuilder stringBinary = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				// X2 always gives two uppercase digits per byte, so the output is twice the input
				// length plus separators.
				stringBinary.Append(data[i].ToString("X2", CultureInfo.CurrentUICulture));
				if (alignment != 0)
				{
					// Separators only go between groups, never after the last byte: {01, 02, 03}
					// with alignment 2 and a space gives 0102 03. Zero alignment means no
					// separators.
					if (((i + 1) % alignment) == 0 && i + 1 < data.Length)
					{
						stringBinary.Append(padCharacter);
					}
				}
			}
			return stringBinary.ToString();
		}

		/// <summary>
		/// Converts the specifed binary array to its string hexadecimal representation.
		/// </summary>
		/// <param name="data">The binary array to convert.</param>
		/// <returns>The string representation of the specified binary data.</returns>
		public static String BinaryToHexString(byte[] data)
		{
			return BinaryToHexString(data, 0, ' ');
		}

		/// <summary>
		/// Converts a hexadecimal string representation to its binary array representation.
		/// </summary>
		/// <param name="data">The hexadecimal string representation.</param>
		/// <param name="padCharacter">The pad character to remove from the string.</param>
		/// <returns>The binary array representation of the specified string.</returns>
		public static byte[] BinaryFromHexString(String data, char padCharacter)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			// Every occurrence of the pad character is removed, wherever it is, before the length
			// check: 0A 1B with a space gives {0x0A, 0x1B}.
			int offset;
			// keep stripping char until we don't find it
			while ((offset = data.IndexOf(padCharacter)) != -1)
				data = data.Remove(offset, 1);

			// hex strigns are allways double in length
			if (data.Length % 2 != 0)
			{
				throw new ArgumentException(Resources.Exc_BinaryFromHexString_NotEven, "data");
			}

			// An empty string yields an empty array.
			byte[] binary = new byte[data.Length / 2];
			offset = 0;
			while (offset < binary.Length)
			{
				string s = data.Substring(offset * 2, 2);
				// Convert.ToByte throws FormatException on a pair that is not hex.
				binary[offset++] = Convert.ToByte(s, 16);
			}
			return binary;
		}

		/// <summary>
		/// Converts a hexadecimal string representation to its binary array representation.
		/// </summary>
		/// <param name="data">The hexadecimal string representation.</param>
		/// <returns>The binary array representation of the specified string.</returns>
		public static byte[] BinaryFromHexString(String data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// hex strigns are allways double in length
			if (data.Length % 2 != 0)
			{
				throw new ArgumentException(Resources.Exc_BinaryFromHexString_NotEven, "data");
			}

			// Separators are not stripped here, so a spaced string either fails the length check
			// or fails to parse.
			byte[] binary = new byte[data.Length / 2];
			int offset = 0;
			while (offset < binary.Length)
			{
				string s = data.Substring(offset * 2, 2);
				binary[offset++] = Convert.ToByte(s, 16);
			}
			return binary;
		}
	}
}
