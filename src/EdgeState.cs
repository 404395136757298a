/*
 * Edge states: plain, marked, or closed, which Move refuses to cross.
 */
namespace Path_Away
{
    public enum EdgeState
    {
        Normal,
        Marked,
        Closed
    }
}
