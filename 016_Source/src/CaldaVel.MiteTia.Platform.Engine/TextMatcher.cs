using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Settings of a <see cref="TextMatcher"/>.
	/// </summary>
	internal sealed class TextMatchSettings
	{
		public TextMatchSettings()
		{
			Method = TextMatchMethod.Proximity;
			IgnoreCase = true;
		}

		/// <summary>The similarity algorithm.</summary>
		public TextMatchMethod Method { get; set; }

		/// <summary>Whether letter case is ignored (all methods except <see cref="TextMatchMethod.Exact"/>).</summary>
		public bool IgnoreCase { get; set; }
	}

	/// <summary>
	/// Result of a <see cref="TextMatcher.MatchText"/> comparison.
	/// </summary>
	internal sealed class TextMatchResult
	{
		public TextMatchResult(float score)
		{
			Score = score;
		}

		/// <summary>Similarity of the two texts, from 0 (nothing in common) to 1 (the same).</summary>
		public float Score { get; private set; }
	}

	/// <summary>
	/// Compares two texts with one of the <see cref="TextMatchMethod"/> similarity algorithms.
	/// </summary>
	internal sealed class TextMatcher
	{
		private readonly TextMatchSettings m_Settings;

		public TextMatcher()
			: this(new TextMatchSettings())
		{
		}

		public TextMatcher(TextMatchSettings settings)
		{
			m_Settings = settings ?? new TextMatchSettings();
		}

		/// <summary>
		/// Compares two texts.
		/// </summary>
		public TextMatchResult MatchText(string text1, string text2)
		{
			// Null counts as empty text.
			text1 = text1 ?? string.Empty;
			text2 = text2 ?? string.Empty;
			// Exact runs before normalizing, so white space and case always count, whatever
			// IgnoreCase says.
			if (m_Settings.Method == TextMatchMethod.Exact)
			{
				return new TextMatchResult(string.Equals(text1, text2, StringComparison.Ordinal) ? 1f : 0f);
			}
			text1 = Normalize(text1);
			text2 = Normalize(text2);
			// Two texts that are blank after normalizing count as equal. One blank text scores 0.
			// This also keeps every measure below from dividing by zero.
			if (text1.Length == 0 && text2.Length == 0)
			{
				return new TextMatchResult(1f);
			}
			if (text1.Length == 0 || text2.Length == 0)
			{
				return new TextMatchResult(0f);
			}
			switch (m_Settings.Method)
			{
				case TextMatchMethod.HistogramUnordered:
					return new TextMatchResult(Histogram(text1, text2));
				case TextMatchMethod.LevenshteinUnordered:
					return new TextMatchResult(LevenshteinSimilarity(SortWords(text1), SortWords(text2)));
				case TextMatchMethod.LevenshteinOrdered:
					return new TextMatchResult(LevenshteinSimilarity(text1, text2));
				case TextMatchMethod.Soundex:
					return new TextMatchResult(SoundexSimilarity(text1, text2));
				default:
					return new TextMatchResult(Proximity(text1, text2));
			}
		}

		private string Normalize(string text)
		{
			// Splitting on null separators splits on any white space. Runs collapse to single
			// spaces and the ends are trimmed, which SortWords and SoundexSimilarity rely on.
			string result = string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			return m_Settings.IgnoreCase ? result.ToUpperInvariant() : result;
		}

		/// <summary>
		/// Share of the characters of both texts that match a character of the other text at a nearby position.
		/// </summary>
		private static float Proximity(string s1, string s2)
		{
			// The window is half the longer length, at least 1. Each character of s1 takes the
			// first unused equal character of s2 within the window. Example: "ABCD" against "ABDC"
			// has window 2, 4 matches and scores 2*4/8 = 1.
			int window = Math.Max(1, Math.Max(s1.Length, s2.Length) / 2);
			bool[] used = new bool[s2.Length];
			int matches = 0;
			for (int i = 0; i < s1.Length; i++)
			{
				for (int j = Math.Max(0, i - window); j < Math.Min(s2.Length, i + window + 1); j++)
				{
					if (!used[j] && s1[i] == s2[j])
					{
						used[j] = true;
						matches++;
						break;
					}
				}
			}
			return 2f * matches / (s1.Length + s2.Length);
		}

		/// <summary>
		/// Overlap of the character histograms of both texts, whatever the order.
		/// </summary>
		private static float Histogram(string s1, string s2)
		{
			// Example: "AAB" against "AB" has 2 characters in common and scores 2*2/5 = 0.8.
			Dictionary<char, int> counts = new Dictionary<char, int>();
			foreach (char c in s1)
			{
				counts[c] = counts.TryGetValue(c, out int n) ? n + 1 : 1;
			}
			int common = 0;
			foreach (char c in s2)
			{
				if (counts.TryGetValue(c, out int n) && n > 0)
				{
					counts[c] = n - 1;
					common++;
				}
			}
			return 2f * common / (s1.Length + s2.Length);
		}

		private static string SortWords(string text)
		{
			// Ordinal sorting makes word order irrelevant: "SMITH JOHN" and "JOHN SMITH" both
			// become "JOHN SMITH".
			return string.Join(" ", text.Split(' ').OrderBy(w => w, StringComparer.Ordinal));
		}

		private static float LevenshteinSimilarity(string s1, string s2)
		{
			int[] previous = new int[s2.Length + 1];
			int[] current = new int[s2.Length + 1];
			for (int j = 0; j <= s2.Length; j++)
			{
				previous[j] = j;
			}
			for (int i = 1; i <= s1.Length; i++)
			{
				current[0] = i;
				for (int j = 1; j <= s2.Length; j++)
				{
					int cost = s1[i - 1] == s2[j - 1] ? 0 : 1;
					current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
				}
				int[] swap = previous;
				previous = current;
				current = swap;
			}
			// Distance over the longer length. Example: "KITTEN" against "SITTING" has distance 3
			// and scores 1 - 3/7, about 0.571. After the last swap, previous holds the final row.
			return 1f - (float)previous[s2.Length] / Math.Max(s1.Length, s2.Length);
		}

		/// <summary>
		/// Share of the words whose Soundex codes are found in the other text.
		/// </summary>
		private static float SoundexSimilarity(string s1, string s2)
		{
			// Words without any letter from A to Z give empty codes and are dropped. If either
			// side has none, the score is 1 only when both have none.
			List<string> codes1 = s1.Split(' ').Select(Soundex).Where(c => c.Length > 0).ToList();
			List<string> codes2 = s2.Split(' ').Select(Soundex).Where(c => c.Length > 0).ToList();
			if (codes1.Count == 0 || codes2.Count == 0)
			{
				return codes1.Count == codes2.Count ? 1f : 0f;
			}
			// Remove consumes each matched code, so duplicates count once per occurrence. Because
			// codes2 has already shrunk, adding common restores its size: "SMITH JOHN" against
			// "SMYTH" gives 2*1/(2+1+0), about 0.667.
			int common = codes1.Count(c => codes2.Remove(c));
			return 2f * common / (codes1.Count + common + codes2.Count);
		}

		private static string Soundex(string word)
		{
			// One code per letter, indexed by c - 'A'.
			const string codes = "01230120022455012623010202";
			StringBuilder result = new StringBuilder();
			char last = '\0';
			foreach (char c in word)
			{
				// Only uppercase ASCII letters are coded. With IgnoreCase off, lowercase words
				// give no code.
				if (c < 'A' || c > 'Z')
				{
					continue;
				}
				char code = codes[c - 'A'];
				if (result.Length == 0)
				{
					result.Append(c);
				}
				else if (code != '0' && code != last)
				{
					result.Append(code);
				}
				// H and W leave last unchanged, so equal codes on both sides of them are written
				// once. Letters coded '0' are never written, but they do reset last.
				if (c != 'H' && c != 'W')
				{
					last = code;
				}
				if (result.Length == 4)
				{
					break;
				}
			}
			// Example: a one-letter word gives that letter followed by "000".
			return result.Length == 0 ? string.Empty : result.ToString().PadRight(4, '0');
		}
	}
}
