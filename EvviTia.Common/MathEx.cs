/*
 * Returns a/b rounded toward zero and sets the remainder: -7 and 2 give -3 and -1.
 */
namespace EvviTia.Common
{
    public static class MathEx
    {
        public static long DivRem(long a, long b, out long remainder)
        {
            long q = a / b;
            remainder = a - b * q;
            return q;
        }
    }
}
