/*
 * Directed weighted graph stored as forward-star lists: each vertex keeps the index of its newest
 * outgoing edge, and each edge keeps the index of the next edge from the same vertex.
 */
using System.Collections.Generic;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class MattingGraph
    {
        public class Vertex
        {
            public int First;
        }

        public class Edge
        {
            public int Target;
            public int Next;
            public float Weight;
        }

        public List<Vertex> Vertices;
        public List<Edge> Edges;

        public MattingGraph()
        {
            Vertices = new List<Vertex>();
            Edges = new List<Edge>();
            // Index 0 holds null as an end marker, so a First or Next of 0 means no further edge,
            // which matches a new Vertex's default First.
            Edges.Add(null);
        }

        public MattingGraph(int vertexCount)
        {
            Vertices = new List<Vertex>(vertexCount);
            Edges = new List<Edge>();
            Edges.Add(null);
        }

        public MattingGraph(int vertexCount, int edgeCount)
        {
            Vertices = new List<Vertex>(vertexCount);
            Edges = new List<Edge>(edgeCount + 1);
            Edges.Add(null);
        }

        public void AddVertex()
        {
            Vertices.Add(new Vertex());
        }

        public void AddEdge(int v1, int v2, float w)
        {
            Edge edge = new Edge();
            edge.Target = v2;
            edge.Weight = w;

            // New edges are prepended: adding 0→1 then 0→2 gives First = 2, Edges[2].Next = 1 and
            // Edges[1].Next = 0; v1 must already have been added through AddVertex.
            edge.Next = Vertices[v1].First;
            Vertices[v1].First = Edges.Count;
            Edges.Add(edge);
        }
    }
}
