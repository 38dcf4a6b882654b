/*
 * Tags a value as either Vertex or Site; Vertex is the default.
 */
namespace Delaunay
{
    public enum VertexOrSite
    {
        Vertex,
        Site,
    }
}
