// Stand-in for LitJSON, not LitJSON's code: the game only imports the namespace.
namespace LitJson
{
    public static class JsonMapper { }
}
