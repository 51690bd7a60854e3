public static class Content
{
    public const int Locked = 0;
}
