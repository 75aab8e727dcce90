/*
 * Formats typed digits as a phone number such as (555) 555-5555. Non-digits are rejected with
 * '\0'. Each digit is appended along with any bracket, space or dash due at the current text
 * length, and pos is set just past the new text.
 */
using UnityEngine;

namespace TMPro
{
	[System.Serializable]
	public class TMP_PhoneNumberValidator : TMP_InputValidator
	{
		public override char Validate(ref string text, ref int pos, char ch)
		{
			Debug.Log("Trying to validate...");
			if (ch < '0' || ch > '9')
			{
				return '\0';
			}
			int length = text.Length;
			// Only the pass where i equals the text length changes text, and the last pass sets
			// pos, so the text length alone picks the case.
			for (int i = 0; i < length + 1; i++)
			{
				switch (i)
				{
				case 0:
					if (i == length)
					{
						text = "(" + ch;
					}
					pos = 2;
					continue;
				case 1:
					if (i == length)
					{
						text += ch.ToString();
					}
					pos = 2;
					continue;
				case 2:
					if (i == length)
					{
						text += ch.ToString();
					}
					pos = 3;
					continue;
				case 3:
					if (i == length)
					{
						// At length 3, "(55" plus '5' becomes "(555) " with pos 6.
						text = text + ch + ") ";
					}
					pos = 6;
					continue;
				case 4:
					if (i == length)
					{
						text = text + ") " + ch;
					}
					pos = 7;
					continue;
				case 5:
					if (i == length)
					{
						text = text + " " + ch;
					}
					pos = 7;
					continue;
				case 6:
					if (i == length)
					{
						text += ch.ToString();
					}
					pos = 7;
					continue;
				case 7:
					if (i == length)
					{
						text += ch.ToString();
					}
					pos = 8;
					continue;
				case 8:
					if (i == length)
					{
						text = text + ch + "-";
					}
					pos = 10;
					continue;
				case 9:
					if (i == length)
					{
						text = text + "-" + ch;
					}
					pos = 11;
					continue;
				case 10:
					if (i == length)
					{
						text += ch.ToString();
					}
					pos = 11;
					continue;
				case 11:
					if (i == length)
					{
						text += ch.ToString();
					}
					pos = 12;
					continue;
				case 12:
					if (i == length)
					{
						text += ch.ToString();
					}
					pos = 13;
					continue;
				case 13:
					// Length 13 leaves the switch and appends the last digit below, giving 14
					// characters and pos 14.
					break;
				default:
					continue;
				}
				if (i == length)
				{
					text += ch.ToString();
				}
				pos = 14;
			}
			return ch;
		}
	}
}
