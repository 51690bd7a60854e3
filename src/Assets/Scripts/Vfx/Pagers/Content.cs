//Values of a meta's ownership state (Meta.state.content): 0 is not owned yet; below 0 owned but new; above 0 owned.
public static class Content
{
    public const int Locked = 0;
}
