using System.Collections.Generic;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// A graph of vertices of type T joined by edges weighted with K.
    /// </summary>
    public interface IGraph<T, K>
    {
        bool AddVertex(T vertex);
        bool DeleteVertex(T vertex);
        bool AddEdge(T vertex1, T vertex2, K weight);
        bool DeleteEdge(T vertex1, T vertex2);
        bool AreAdjacent(T vertex1, T vertex2);
        IEnumerable<T> AdjacentVertices(T vertex);
        K GetWeight(T vertex1, T vertex2);
        IEnumerable<IPairValue<T>> GetEdges();
        IEnumerable<T> GetVertices();
    }

    /// <summary>
    /// An ordered pair of values; an edge of a graph.
    /// </summary>
    public interface IPairValue<T>
    {
        T First { get; }
        T Second { get; }
        bool Contains(T vertex);
    }
}
