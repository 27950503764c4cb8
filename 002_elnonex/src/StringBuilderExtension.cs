/*
 * Appends integers to a StringBuilder without building an intermediate string. Digits are written
 * least significant first, with optional commas every three digits and a trailing minus sign. The
 * appended span is then reversed in place by Swap, which puts everything in reading order.
 */
using System.Text;


public static class StringBuilderExtension
{
    /// <summary>
    /// Reverses the characters from startIndex to endIndex inclusive. In a span of odd length the
    /// middle character stays where it is.
    /// </summary>
    public static void Swap(this StringBuilder sb, int startIndex, int endIndex)
    {
        int length = (endIndex - startIndex + 1) / 2;
        for (int i = 0; i < length; i++)
        {
            char c = sb[startIndex + i];
            sb[startIndex + i] = sb[endIndex - i];
            sb[endIndex - i] = c;
        }
    }

    public static StringBuilder AppendNumber(this StringBuilder sb, int number, bool useThousandSeparator = false)
    {
        int start = sb.Length;
        bool isNegative;
        uint unumber;
        if (number < 0)
        {
            // int.MinValue has no positive int counterpart, so the value itself is cast, which
            // yields its magnitude 2147483648 as a uint.
            unumber = (uint)(number == int.MinValue ? number : -number);
            isNegative = true;
        }
        else
        {
            unumber = (uint)number;
            isNegative = false;
        }
        int charactersWritten = 1;
        do
        {
            sb.Append(charToInt[unumber % 10]);
            unumber /= 10;
            // For 1234567 the buffer holds "765,432,1" before the reversal, which turns it into
            // "1,234,567". The unumber check keeps a comma from landing in front of the number.
            if (useThousandSeparator && unumber != 0 && (charactersWritten % 3) == 0)
            {
                sb.Append(',');
            }
            charactersWritten++;
        }
        while (unumber != 0);
        // The sign goes in last because it ends up first once the span is reversed.
        if (isNegative)
            sb.Append('-');
        Swap(sb, start, sb.Length - 1);
        return sb;
    }

    public static StringBuilder AppendNumber(this StringBuilder sb, uint unumber, bool useThousandSeparator = false)
    {
        int start = sb.Length;
        int charactersWritten = 1;
        do
        {
            sb.Append(charToInt[unumber % 10]);
            unumber /= 10;
            if (useThousandSeparator && unumber != 0 && (charactersWritten % 3) == 0)
            {
                sb.Append(',');
            }
            charactersWritten++;
        }
        while (unumber != 0);
        Swap(sb, start, sb.Length - 1);
        return sb;
    }

    private static char[] charToInt = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
}//StringBuilderExtension
