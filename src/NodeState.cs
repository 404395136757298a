/*
 * Node states: plain, the line's start, its exit, or marked.
 */
namespace Path_Away
{
    public enum NodeState
    {
        Normal,
        Start,
        Exit,
        Marked
    }
}
