/*
 * Inserts a space every three digits of a numeric string's integer part, counting from the right,
 * and appends any decimal part after a comma. With a format string, str is split on the current
 * decimal separator, and if str has no fractional part, the fractional part of formatStr is used.
 * Example with separator '.': "1234567" and "0.00" give integer part "1234567" and decimal part
 * "00", and the result is "1 234 567,00". Any exception returns str as it stands at that point.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Ext
{
    public static class StringExtension
    {
        public static string GoTriadeFormat(this string str, string formatStr)
		{
            NumberFormatInfo nfi = new CultureInfo(Thread.CurrentThread.CurrentUICulture.ToString()).NumberFormat;
            nfi.NumberDecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

			try {
				string workStr = string.Empty, decPart = string.Empty;
				int count = 0;

			    if (!string.IsNullOrEmpty(formatStr))
			    {
			        var arr = str.Split(Convert.ToChar(nfi.NumberDecimalSeparator));
			        if (arr.Length < 2)
			        {
			            arr = formatStr.Split(Convert.ToChar(nfi.NumberDecimalSeparator));
			            arr[0] = str;
			        }

			        if (arr.Length != 1)
			        {
			            decPart = arr[arr.Length - 1];
			            str = arr[0];
			        }
			    }

				// Digits are collected right to left with spaces between groups, then the next
				// loop reverses the string back.
				for (int i = str.Length - 1; i >= 0; i--)
				{
					if ((count % 3) == 0 && !String.IsNullOrEmpty(workStr))
						workStr += " ";
					workStr += str[i].ToString();
					count++;
				}

				string retStr = string.Empty;
				for (int i = 0; i < workStr.Length; i++)
					retStr += workStr[workStr.Length - 1 - i].ToString();

				if (!string.IsNullOrEmpty(decPart))
					retStr += "," + decPart;
		
				return retStr;
			}
			catch (Exception){return str;}
		}
    }
}
