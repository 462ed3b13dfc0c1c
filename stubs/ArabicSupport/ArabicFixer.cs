// Stand-in for the Arabic text shaping library the app uses, which isn't
// available here. Fix() replaces Arabic letters with their contextual
// presentation forms (isolated, initial, medial, final) and the lam-alef
// ligatures, keeping logical order; every other character is left as it is.
// The tables are built at start from Unicode's Arabic Presentation Forms-B
// block, using NFKC normalisation to map each form back to its base letter.

using System;
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		private const char Lam = '\u0644';

		// Base letter -> its forms in the order isolated, final, initial, medial
		// (1, 2 or 4 of them).
		private static readonly Dictionary<char, char[]> Forms = BuildForms();

		// Alef variant following a lam -> lam-alef ligature { isolated, final }.
		private static readonly Dictionary<char, char[]> LamAlef = BuildLamAlef();

		private static Dictionary<char, char[]> BuildForms()
		{
			Dictionary<char, char[]> forms = new Dictionary<char, char[]>();
			List<char> group = new List<char>();
			char groupBase = '\0';
			for (char c = '\uFE80'; c <= '\uFEF5'; c++)
			{
				// U+FEF5 is only a sentinel that closes the last group.
				char letter = c <= '\uFEF4' ? c.ToString().Normalize(NormalizationForm.FormKC)[0] : '\0';
				if (letter != groupBase && group.Count > 0)
				{
					forms[groupBase] = group.ToArray();
					group.Clear();
				}
				groupBase = letter;
				group.Add(c);
			}
			return forms;
		}

		private static Dictionary<char, char[]> BuildLamAlef()
		{
			Dictionary<char, char[]> ligatures = new Dictionary<char, char[]>();
			for (char c = '\uFEF5'; c < '\uFEFC'; c += (char)2)
			{
				string pair = c.ToString().Normalize(NormalizationForm.FormKC);
				ligatures[pair[1]] = new char[] { c, (char)(c + 1) };
			}
			return ligatures;
		}

		// True if the letter at index i exists in the table and has a final form.
		private static bool HasFinalForm(string str, int i)
		{
			char[] forms;
			return i < str.Length && Forms.TryGetValue(str[i], out forms) && forms.Length >= 2;
		}

		public static string Fix(string str)
		{
			StringBuilder result = new StringBuilder(str.Length);
			bool joinedToPrevious = false;
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				char[] forms;
				if (c == Lam && i + 1 < str.Length && LamAlef.TryGetValue(str[i + 1], out forms))
				{
					result.Append(joinedToPrevious ? forms[1] : forms[0]);
					i++; // the alef is consumed
					joinedToPrevious = false; // the ligature never joins the next letter
					continue;
				}
				if (!Forms.TryGetValue(c, out forms))
				{
					result.Append(c);
					joinedToPrevious = false;
					continue;
				}
				bool joinsNext = forms.Length == 4 && HasFinalForm(str, i + 1);
				int form;
				if (joinedToPrevious)
				{
					form = joinsNext ? 3 : 1; // medial : final
				}
				else
				{
					form = joinsNext ? 2 : 0; // initial : isolated
				}
				result.Append(forms[form]);
				joinedToPrevious = joinsNext;
			}
			return result.ToString();
		}
	}
}
