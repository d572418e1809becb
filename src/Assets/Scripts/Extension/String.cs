/*
 * Stateless string helpers. Most of them strip characters by replacing regex matches with an empty
 * string through RemoveWithRegex. The rest handle bracketed color tags closed by [-], thousands
 * separators, Hangul search ranges and URL-safe Base64.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Security.Cryptography;

public static class StringHelper
{
	/// <summary>
	/// Keeps only ASCII letters, digits, underscore and dot, so spaces and other ASCII punctuation
	/// are removed as well.
	/// </summary>
	public static string RemoveNonAscii(string str)
	{
		return StringHelper.RemoveWithRegex(str, "[^a-zA-Z0-9_\\.]+");
	}

	// 알파뉴메릭 문자를 제외한 모든 문자 제거
	public static string RemoveNonAlphaNumeric(string str)
	{
		return StringHelper.RemoveWithRegex(str, "[^a-zA-Z0-9]+");
	}

	/// <summary>
	/// Removes digits, dots and commas: "1,200.50 USD" becomes " USD".
	/// </summary>
	public static string RemovePriceNumber(string str)
	{
		return StringHelper.RemoveWithRegex(str, @"[0-9\.\,]+");
	}

	public static string RemoveWithRegex(string str, string regEx)
	{
		return System.Text.RegularExpressions.Regex.Replace(str, regEx, string.Empty, RegexOptions.Compiled);
	}

	/// <summary>
	/// \p{C} includes surrogate code units, so characters outside the BMP, emoji among them, are
	/// removed along with control and format characters.
	/// </summary>
	public static string RemoveEmoji(string str)
	{
		return StringHelper.RemoveWithRegex(str, @"[\p{C}]+");
	}

	/// <summary>
	/// Tags and [-] markers are removed independently, so unpaired ones are removed as well.
	/// </summary>
	public static string RemoveColorCodePair(string str)
	{
		str = StringHelper.RemoveWithRegex(str, @"\[[a-zA-Z0-9]{6}\]");
		str = StringHelper.RemoveWithRegex(str, @"\[[a-zA-Z0-9]{8}\]");
		return StringHelper.RemoveWithRegex(str, @"\[\-\]");
	}

	public static bool IsColorCode(string str)
	{
		if (str.Length != 8 && str.Length != 10)
		{
			return false;
		}
		return System.Text.RegularExpressions.Regex.IsMatch(str, @"\[[a-zA-Z0-9]{6}\]") || System.Text.RegularExpressions.Regex.IsMatch(str, @"\[[a-zA-Z0-9]{8}\]");
	}

	/// <summary>
	/// Maps each opening tag's index to the index of the next [-] plus the tag text:
	/// "[ff0000]Hi[-]" yields 0 -&gt; (10, "[ff0000]"). A tag with no later [-] adds nothing, and
	/// scanning resumes past each consumed [-], so keys stay unique.
	/// </summary>
	public static System.Collections.Generic.Dictionary<int, System.Collections.Generic.KeyValuePair<int, string>> GetColorCodes(string str)
	{
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.KeyValuePair<int, string>> dictionary = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.KeyValuePair<int, string>>();
		for (int i = 0; i < str.Length; i++)
		{
			if (str[i] == '[' && i + 9 < str.Length)
			{
				for (int j = i + 1; j < str.Length; j++)
				{
					if (str[j] == ']' && StringHelper.IsColorCode(str.Substring(i, j - i + 1)))
					{
						string value = str.Substring(i, j - i + 1);
						for (j++; j < str.Length; j++)
						{
							if (j + 2 < str.Length && str.Substring(j, 3).Equals("[-]"))
							{
								dictionary.Add(i, new System.Collections.Generic.KeyValuePair<int, string>(j, value));
								i = j + 2;
								break;
							}
						}
						break;
					}
				}
			}
		}
		return dictionary;
	}

	public static string Numbering(int number)
	{
		return StringHelper.Numbering(number.ToString());
	}

	/// <summary>
	/// Puts a comma before each digit whose distance from the end is a multiple of three: "1234567"
	/// gets commas before indexes 1 and 4, giving "1,234,567".
	/// </summary>
	public static string Numbering(string number)
	{
		string text = number is string ? number as string : number.ToString();
		int length = text.Length;
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		for (int i = 0; i < length; i++)
		{
			if (i > 0 && i < length - 1 && (length - i) % 3 == 0)
			{
				stringBuilder.Append(',');
			}
			stringBuilder.Append(text[i]);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Turns each character into a bracketed range. A bare initial consonant spans every syllable
	/// that starts with it. A syllable spans those sharing its initial and vowel, from itself
	/// onward. ASCII letters and digits pass through, and anything else is dropped.
	/// </summary>
	public static string GetInitialConsonantPattern(string x)
	{
		char[] array =
		{
			'\u3131',
			'\u3132',
			'\u3134',
			'\u3137',
			'\u3138',
			'\u3139',
			'\u3141',
			'\u3142',
			'\u3143',
			'\u3145',
			'\u3146',
			'\u3147',
			'\u3148',
			'\u3149',
			'\u314a',
			'\u314b',
			'\u314c',
			'\u314d',
			'\u314e'
		};
		string[] array2 =
		{
			"\uac00",
			"\uae4c",
			"\ub098",
			"\ub2e4",
			"\ub530",
			"\ub77c",
			"\ub9c8",
			"\ubc14",
			"\ube60",
			"\uc0ac",
			"\uc2f8",
			"\uc544",
			"\uc790",
			"\uc9dc",
			"\ucc28",
			"\uce74",
			"\ud0c0",
			"\ud30c",
			"\ud558"
		};
		// Block starts are 588 apart, with one extra entry so that array3[j + 1] - 1 is the last
		// syllable of consonant j's block.
		int[] array3 =
		{
			44032,
			44620,
			45208,
			45796,
			46384,
			46972,
			47560,
			48148,
			48736,
			49324,
			49912,
			50500,
			51088,
			51676,
			52264,
			52852,
			53440,
			54028,
			54616,
			55204
		};
		string text = string.Empty;
		for (int i = 0; i < x.Length; i++)
		{
			if (x[i] >= '\u3131' && x[i] <= '\u314e')
			{
				for (int j = 0; j < array.Length; j++)
				{
					if (x[i] == array[j])
					{
						text += string.Format("[{0}-{1}]", array2[j], (char)(array3[j + 1] - 1));
					}
				}
			}
			else if (x[i] >= '\uac00')
			{
				// Offset inside the syllable's 588-wide initial block. An offset of 0 takes the
				// next 27 code points.
				int num = (int)(x[i] - '\uac00') % 588;
				if (num == 0)
				{
					text += string.Format("[{0}-{1}]", x[i], (char)((int)x[i] + 27));
				}
				else
				{
					// Distance to the end of its 28-wide group: offset 1 gives 26, so the range
					// ends at offset 27.
					num = 27 - num % 28;
					text += string.Format("[{0}-{1}]", x[i], (char)((int)x[i] + num));
				}
			}
			else if ((x[i] >= 'A' && x[i] <= 'Z') || (x[i] >= 'a' && x[i] <= 'z'))
			{
				text += x[i];
			}
			else if (x[i] >= '0' && x[i] <= '9')
			{
				text += x[i];
			}
		}
		return text;
	}

	/// <summary>
	/// Each match is one character, so the count equals the number of characters removed; str is
	/// replaced through ref.
	/// </summary>
	public static int RemoveUnprintables(ref string str)
	{
		int cnt = 0;
		string pattern = "["                // start of character class
						   + "\u0000-\u001F"  // C0 control codes block
						   + "\u007F"         // DELETE character
						   + "\u0080-\u009F"  // C1 control codes block
						   + "\u2028-\u2029"
						   + "\u00AD"         // SOFT HYPHEN
						   + "\u200B-\u200F"  // Specials block
						   + "\u202A-\u202E"  // WLL
						   + "\u2060-\u206F"  // NBW JOINER-RIGHT-TO-LEFT OVERRIDE
						   + "\uFEFF"         // ZERO WIDTH NOBREAK SPACE
						   + "\uFFF9-\uFFFB"  // Interlinear annotation characters
						   + "]";             // end of character class
		str = System.Text.RegularExpressions.Regex.Replace(str,
			pattern, m => { cnt++; return string.Empty;});
		return cnt;
	}

	/// <summary>
	/// Maps '+' to '-' and '/' to '_', and drops '=' padding.
	/// </summary>
	public static string MakeBase64UrlSafe(string base64)
	{
		return base64.Replace("+", "-").Replace("/", "_").Replace("=", string.Empty);
	}
}
