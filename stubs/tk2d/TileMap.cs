// Stand-in for 2D Toolkit's tile map namespace (tk2dRuntime.TileMap): the game imports it and uses
// nothing from it, and a namespace exists only when it holds a type.
namespace tk2dRuntime.TileMap
{
    internal static class TileMapNamespacePlaceholder
    {
    }
}
