using System.Collections.Generic;
using System.Text;

/// <summary>
/// Readies Persian text for Unity's Text, which draws characters left to right one by one: each
/// letter takes its joined form (Arabic presentation forms), right-to-left runs are reversed, and
/// Latin words and digits keep their reading order. Text without right-to-left letters comes back
/// unchanged.
/// </summary>
public static class Fa
{
    /// <summary>
    /// Letter, its isolated presentation form, and how many forms follow from there: 2 (isolated,
    /// final) for letters that never join the next letter, 4 (isolated, final, initial, medial)
    /// for letters that join both sides.
    /// </summary>
    private static readonly int[,] letterTable =
    {
        { 0x0622, 0xFE81, 2 }, // آ
        { 0x0623, 0xFE83, 2 }, // أ
        { 0x0624, 0xFE85, 2 }, // ؤ
        { 0x0625, 0xFE87, 2 }, // إ
        { 0x0626, 0xFE89, 4 }, // ئ
        { 0x0627, 0xFE8D, 2 }, // ا
        { 0x0628, 0xFE8F, 4 }, // ب
        { 0x0629, 0xFE93, 2 }, // ة
        { 0x062A, 0xFE95, 4 }, // ت
        { 0x062B, 0xFE99, 4 }, // ث
        { 0x062C, 0xFE9D, 4 }, // ج
        { 0x062D, 0xFEA1, 4 }, // ح
        { 0x062E, 0xFEA5, 4 }, // خ
        { 0x062F, 0xFEA9, 2 }, // د
        { 0x0630, 0xFEAB, 2 }, // ذ
        { 0x0631, 0xFEAD, 2 }, // ر
        { 0x0632, 0xFEAF, 2 }, // ز
        { 0x0633, 0xFEB1, 4 }, // س
        { 0x0634, 0xFEB5, 4 }, // ش
        { 0x0635, 0xFEB9, 4 }, // ص
        { 0x0636, 0xFEBD, 4 }, // ض
        { 0x0637, 0xFEC1, 4 }, // ط
        { 0x0638, 0xFEC5, 4 }, // ظ
        { 0x0639, 0xFEC9, 4 }, // ع
        { 0x063A, 0xFECD, 4 }, // غ
        { 0x0641, 0xFED1, 4 }, // ف
        { 0x0642, 0xFED5, 4 }, // ق
        { 0x0643, 0xFED9, 4 }, // ك
        { 0x0644, 0xFEDD, 4 }, // ل
        { 0x0645, 0xFEE1, 4 }, // م
        { 0x0646, 0xFEE5, 4 }, // ن
        { 0x0647, 0xFEE9, 4 }, // ه
        { 0x0648, 0xFEED, 2 }, // و
        { 0x0649, 0xFEEF, 2 }, // ى
        { 0x064A, 0xFEF1, 4 }, // ي
        { 0x067E, 0xFB56, 4 }, // پ
        { 0x0686, 0xFB7A, 4 }, // چ
        { 0x0698, 0xFB8A, 2 }, // ژ
        { 0x06A9, 0xFB8E, 4 }, // ک
        { 0x06AF, 0xFB92, 4 }, // گ
        { 0x06C0, 0xFBA4, 2 }, // ۀ
        { 0x06CC, 0xFBFC, 4 }, // ی
    };

    /// <summary>
    /// Lam followed by one of these alefs becomes one ligature (isolated form; final form + 1).
    /// </summary>
    private static readonly Dictionary<char, char> lamAlef = new Dictionary<char, char>
    {
        { '\u0622', '\uFEF5' }, // لآ
        { '\u0623', '\uFEF7' }, // لأ
        { '\u0625', '\uFEF9' }, // لإ
        { '\u0627', '\uFEFB' }, // لا
    };

    private const char lam = '\u0644';

    /// <summary>
    /// Brackets swap sides when a right-to-left run is reversed.
    /// </summary>
    private const string mirrored = "()[]{}<>«»";

    private static readonly Dictionary<char, char> isolatedForm = new Dictionary<char, char>();
    private static readonly HashSet<char> joinsBothSides = new HashSet<char>();

    static Fa()
    {
        for (int i = 0; i < letterTable.GetLength(0); i++)
        {
            char letter = (char)letterTable[i, 0];
            isolatedForm.Add(letter, (char)letterTable[i, 1]);
            if (letterTable[i, 2] == 4)
            {
                joinsBothSides.Add(letter);
            }
        }
    }

    public static string faConvert(this string text)
    {
        if (string.IsNullOrEmpty(text) || !HasRightToLeft(text))
        {
            return text;
        }

        // A line break ends a paragraph, so every line is reordered on its own and the lines keep
        // their order.
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            lines[i] = Reorder(Shape(line)) + lines[i].Substring(line.Length);
        }
        return string.Join("\n", lines);
    }

    /// <summary>
    /// For multi-line clues: each line is converted on its own and the lines keep their order, as
    /// faConvert already does.
    /// </summary>
    public static string faConvertLine(this string text)
    {
        return faConvert(text);
    }

    #region Shaping

    /// <summary>
    /// Replaces each letter with its joined form; logical order is kept.
    /// </summary>
    private static string Shape(string line)
    {
        var shaped = new StringBuilder(line.Length);
        for (int i = 0; i < line.Length; i++)
        {
            char letter = line[i];
            char isolated;
            if (!isolatedForm.TryGetValue(letter, out isolated))
            {
                shaped.Append(letter);
                continue;
            }

            bool joinsPrevious = joinsBothSides.Contains(Neighbour(line, i, -1));

            char ligature;
            if (letter == lam && i + 1 < line.Length && lamAlef.TryGetValue(line[i + 1], out ligature))
            {
                shaped.Append((char)(ligature + (joinsPrevious ? 1 : 0)));
                i++;
                continue;
            }

            bool joinsNext = joinsBothSides.Contains(letter)
                && isolatedForm.ContainsKey(Neighbour(line, i, 1));

            int form = 0;
            if (joinsPrevious && joinsNext)
            {
                form = 3;
            }
            else if (joinsPrevious)
            {
                form = 1;
            }
            else if (joinsNext)
            {
                form = 2;
            }
            shaped.Append((char)(isolated + form));
        }
        return shaped.ToString();
    }

    /// <summary>
    /// The nearest character before (step -1) or after (step 1) index, skipping vowel marks, which
    /// do not break joining; '\0' at the ends.
    /// </summary>
    private static char Neighbour(string line, int index, int step)
    {
        for (int i = index + step; i >= 0 && i < line.Length; i += step)
        {
            if (!IsMark(line[i]))
            {
                return line[i];
            }
        }
        return '\0';
    }

    private static bool IsMark(char c)
    {
        return (c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u06D6' && c <= '\u06ED');
    }

    #endregion

    #region Ordering

    private static bool IsRightToLeft(char c)
    {
        if (char.IsDigit(c))
        {
            return false;
        }
        return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF')
            || (c >= '\uFE70' && c <= '\uFEFF');
    }

    private static bool IsLeftToRight(char c)
    {
        return !IsRightToLeft(c) && (char.IsLetterOrDigit(c) || c == '%');
    }

    private static bool HasRightToLeft(string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            if (IsRightToLeft(text[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Lays out one right-to-left line for a left-to-right renderer: runs of Latin words and
    /// digits (with the spaces and punctuation between them) keep their order, everything else is
    /// right-to-left, and the runs are written from the last one to the first.
    /// </summary>
    private static string Reorder(string line)
    {
        int length = line.Length;
        bool[] leftToRight = new bool[length];
        for (int i = 0; i < length; i++)
        {
            leftToRight[i] = IsLeftToRight(line[i]);
        }

        // Spaces and punctuation go left to right only between two left-to-right characters;
        // elsewhere, including the line ends, they follow the right-to-left line.
        for (int i = 0; i < length; i++)
        {
            if (leftToRight[i] || IsRightToLeft(line[i]))
            {
                continue;
            }
            int end = i;
            while (end < length && !IsLeftToRight(line[end]) && !IsRightToLeft(line[end]))
            {
                end++;
            }
            bool between = i > 0 && leftToRight[i - 1] && end < length && leftToRight[end];
            for (int j = i; j < end; j++)
            {
                leftToRight[j] = between;
            }
            i = end - 1;
        }

        var visual = new StringBuilder(length);
        int runEnd = length;
        while (runEnd > 0)
        {
            int runStart = runEnd - 1;
            while (runStart > 0 && leftToRight[runStart - 1] == leftToRight[runEnd - 1])
            {
                runStart--;
            }

            if (leftToRight[runStart])
            {
                visual.Append(line, runStart, runEnd - runStart);
            }
            else
            {
                AppendReversed(visual, line, runStart, runEnd);
            }
            runEnd = runStart;
        }
        return visual.ToString();
    }

    /// <summary>
    /// Appends line[start..end) backwards, mirroring brackets and keeping each vowel mark after
    /// its letter.
    /// </summary>
    private static void AppendReversed(StringBuilder visual, string line, int start, int end)
    {
        int i = end - 1;
        while (i >= start)
        {
            int letter = i;
            while (letter > start && IsMark(line[letter]))
            {
                letter--;
            }
            visual.Append(Mirror(line[letter]));
            visual.Append(line, letter + 1, i - letter);
            i = letter - 1;
        }
    }

    private static char Mirror(char c)
    {
        int index = mirrored.IndexOf(c);
        if (index < 0)
        {
            return c;
        }
        return mirrored[index ^ 1];
    }

    #endregion
}
