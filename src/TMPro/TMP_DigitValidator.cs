/*
 * Appends an ASCII digit to text and advances pos by one; any other character is rejected with
 * '\0'.
 */
using UnityEngine;

namespace TMPro
{
	[System.Serializable]
	public class TMP_DigitValidator : TMP_InputValidator
	{
		public override char Validate(ref string text, ref int pos, char ch)
		{
			if (ch >= '0' && ch <= '9')
			{
				text += ch.ToString();
				pos++;
				return ch;
			}
			return '\0';
		}
	}
}
