using System.Collections.Generic;
using System.IO;
using System.Text;

/**
 * @brief Performs string censorship based on a list of banned words. The given strings will be tokenized by spaces.
 */
public class Censor
{
    /**
     * @param censoredWords A collection of banned words. Should be lowercase.
     */
    public Censor(IEnumerable<string> censoredWords, IEnumerable<string> chineseCensoredWords)
    {
        m_censoredWords = new List<string>(censoredWords);
        m_chineseCensoredWords = new List<string>(chineseCensoredWords);
    }

    /**
     * @param censorText The file data from a text file containing a list of banned words. Should be lowercase.
     */
    public Censor(ref string censorText, ref string chineseCensorText)
    {
        m_censoredWords = new List<string>();
        m_chineseCensoredWords = new List<string>();

        // Simple lines of words
        if (!string.IsNullOrEmpty(censorText))
        {
            StringReader reader = new StringReader(censorText);
            string line = reader.ReadLine();
            while (line != null)
            {
                // Empty lines are skipped because Contains("") is true, and an empty entry would
                // match every word.
                if (line != string.Empty)
                {
                    // English is case-insensitive, we assume that the dictionary is given in lowercase ha
                    // We'll convert the given text to lowercase for comparison
                    m_censoredWords.Add(line.ToLower());
                }
                line = reader.ReadLine();
            }
        }

        if (!string.IsNullOrEmpty(chineseCensorText))
        {
            // Chinese is case-insensitive. Most if not all Chinese banned words won't be in English
            // because they use a different character set, but it's precise so I'll
            // leave it here in the constructor

            StringReader reader = new StringReader(chineseCensorText);
            string line = reader.ReadLine();
            while (line != null)
            {
                if (line != string.Empty)
                {
                    m_chineseCensoredWords.Add(line);
                }
                line = reader.ReadLine();
            }
        }
    }

    private List<string> m_censoredWords;
    private List<string> m_chineseCensoredWords;

    /// <summary>
    /// Shared by CensorText and CleanUpChinese, so calls on one instance must not overlap.
    /// </summary>
    StringBuilder m_sb = new StringBuilder(64);

    public string CensorText(ref string text)
    {
        m_sb.EnsureCapacity(text.Length);
        m_sb.Length = 0;

        const char WORD_SEPARATOR = ' ';
        // Runs of spaces collapse and every word gets one trailing space, so "Hi  there" becomes
        // "Hi there ".
        var words = text.Split(new[] { WORD_SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < words.Length; ++i)
        {
            string testWord = words[i].ToLower();
            bool containsSwearWord = false;

            for (int j = 0; j < m_censoredWords.Count; ++j)
            {

                // This is a substring test, so a longer word that contains a banned entry is also
                // masked.
                if (testWord.Contains(m_censoredWords[j]))
                {
                    containsSwearWord = true;

                    // The whole token is masked at its own length: if "orl" is banned, "World"
                    // becomes "*****".
                    for (int k = 0; k < testWord.Length; ++k)
                    {
                        m_sb.Append("*");
                    }
                    // Stop at the first match so a token is never masked twice.
                    break;
                }
            }

            if (!containsSwearWord)
            {
                m_sb.Append(words[i]);
            }
            m_sb.Append(WORD_SEPARATOR);
        }

        // Copy the result out now, because CleanUpChinese clears and reuses m_sb for its asterisk
        // strings.
        string result = m_sb.ToString();
        return CleanUpChinese(ref result);
    }

    internal string CleanUpChinese(ref string p)
    {
        for (int i = 0, max = m_chineseCensoredWords.Count; i < max; ++i)
        {
            var word = m_chineseCensoredWords[i];

            // Chinese text is matched against the whole string rather than by token, since Chinese
            // words are not space-separated.
            if (p.Contains(word))
            {
                // Replace word with: ***
                m_sb.Length = 0;
                for (int charIdx = 0, numChars = word.Length; charIdx < numChars; ++charIdx)
                {
                    m_sb.Append("*");
                }
                p = p.Replace(word, m_sb.ToString());
            }
        }
        return p;
    }

    public bool HasBadWords(ref string text)
    {
        char[] WORD_SEPARATORS = { ' ', '+', '-', '!', '.', '\'', '\"', '|', ';', ':', '@', '#', '$', '%', '^', '&', '*', '(', ')', '=', '`', '~', '{', '}', ',', '\\', '/', '?', '_' };
        // Splits on punctuation as well, so banned words hidden between symbols are still found.
        var words = text.Split(WORD_SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < words.Length; ++i)
        {
            // We assume the word is lowercase to avoid allocation for performance reasons
            if (!words[i].IsLower())
            {
                words[i] = words[i].ToLower();
            }

            for (int j = 0; j < m_censoredWords.Count; ++j)
            {
                if (words[i].Contains(m_censoredWords[j]))
                {
                    return true;
                }
            }
        }

        // Runs on the original text, because the lowercasing above only changes the split copies.
        return HasChineseBadWords(ref text);
    }

    public bool HasChineseBadWords(ref string text)
    {
        for (int i = 0, max = m_chineseCensoredWords.Count; i < max; ++i)
        {
            if (text.Contains(m_chineseCensoredWords[i]))
            {
                return true;
            }
        }

        return false;
    }
}
