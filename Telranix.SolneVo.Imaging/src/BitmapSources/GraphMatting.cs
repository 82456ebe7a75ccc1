using System;
using System.Collections.Generic;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// A collection of vertices and edges.
    /// </summary>
    public abstract class Graph<T, K> : IGraph<T, K>
    {
        /// <summary>
        /// Duplicates are allowed: nothing checks for existing vertices or edges.
        /// </summary>
        protected readonly List<T> _vertices;
        protected readonly List<IPairValue<T>> _edges;
        /// <summary>
        /// Edge weights are keyed by pair equality, so a duplicate edge overwrites the weight but
        /// stays twice in _edges; the weight is kept until the last copy is deleted.
        /// </summary>
        protected readonly Dictionary<IPairValue<T>, K> _weights;

        /// <summary>
        /// Adds an edge with specified weight between two vertices and returns
        /// true for success.
        /// </summary>
        public abstract bool AddEdge(T vertex1, T vertex2, K weight);

        /// <summary>
        /// Returns a list of adjacent vertices for a specified vertex.
        /// </summary>
        public abstract IEnumerable<T> AdjacentVertices(T vertex);

        /// <summary>
        /// Returns whether two vertices are connected.
        /// </summary>
        public abstract bool AreAdjacent(T vertex1, T vertex2);

        /// <summary>
        /// Deletes an edge between two vertices returns true for success.
        /// </summary>
        public abstract bool DeleteEdge(T vertex1, T vertex2);

        /// <summary>
        /// Returns the weight of an edge between vertex1 and vertex2
        /// </summary>
        public abstract K GetWeight(T vertex1, T vertex2);

        /// <summary>
        /// Returns the number of in and out edges connected to a given vertex.
        /// </summary>
        public abstract int Degrees(T vertex);

        /// <summary>
        /// Returns the number of in edges connected to a given vertex.
        /// </summary>
        public abstract int InDegrees(T vertex);

        /// <summary>
        /// Return the number of out edges connected to a given vertex.
        /// </summary>
        public abstract int OutDegrees(T vertex);

        /// <summary>
        /// Creates a new graph.
        /// </summary>
        protected Graph()
        {
            _vertices = new List<T>();
            _edges = new List<IPairValue<T>>();
            _weights = new Dictionary<IPairValue<T>, K>();
        }

        /// <summary>
        /// Adds a vertex to the graph.
        /// </summary>
        public bool AddVertex(T vertex)
        {
            // Always succeeds, even for a vertex that is already present.
            _vertices.Add(vertex);
            return true;
        }

        /// <summary>
        /// Adds a range of vertices to the graph.
        /// </summary>
        public void AddVertices(IEnumerable<T> vertices)
        {
            foreach (T vertex in vertices)
            {
                _vertices.Add(vertex);
            }
        }

        /// <summary>
        /// Deletes a vertex from the graph.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when the specified
        /// vertex is null.</exception>
        public bool DeleteVertex(T vertex)
        {
            if (vertex == null)
            {
                throw new ArgumentNullException();
            }
            if (!_vertices.Contains(vertex))
            {
                return false;
            }
            // Removes only the first occurrence, and every edge that touches the vertex with its
            // weight.
            _vertices.Remove(vertex);
            foreach (IPairValue<T> pair in _edges.FindAll(edge => edge.Contains(vertex)))
                _weights.Remove(pair);
            _edges.RemoveAll(edge => edge.Contains(vertex));
            return true;
        }

        /// <summary>
        /// Deletes a range of vertices from the graph.
        /// </summary>
        /// <exception cref="ArgumentNullException">If the <paramref
        /// name="vertices"/> collection is null.</exception>
        public void DeleteVertices(IEnumerable<T> vertices)
        {
            if (vertices == null)
            {
                throw new ArgumentNullException();
            }
            foreach (var vertex in vertices)
            {
                // No null check is made on each item, unlike DeleteVertex; a null item removes no
                // edges.
                _vertices.Remove(vertex);
                foreach (IPairValue<T> pair in _edges.FindAll(edge => vertex != null && edge.Contains(vertex)))
                    _weights.Remove(pair);
                _edges.RemoveAll(edge => vertex != null && edge.Contains(vertex));
            }
        }

        /// <summary>
        /// Returns the number of edges in the graph.
        /// </summary>
        public int EdgeCount()
        {
            return _edges.Count;
        }

        /// <summary>
        /// Returns all the edge of the graph.
        /// </summary>
        public IEnumerable<IPairValue<T>> GetEdges()
        {
            // The live internal list is returned, so callers can mutate it.
            return _edges;
        }

        /// <summary>
        /// Returns the collection of vertices in the graph.
        /// </summary>
        public IEnumerable<T> GetVertices()
        {
            return _vertices;
        }

        /// <summary>
        /// Returns the number of vertices in the graph.
        /// </summary>
        public int VertexCount()
        {
            return _vertices.Count;
        }
    }

    /// <summary>
    /// A collection of Vertices and weighted weighted directioned Edges.
    /// </summary>
    /// <typeparam name="T">the type of data to be
    /// stored in the vertices.</typeparam>
    public class DirectedGraph<T, K> : Graph<T, K>
    {
        /// <summary>
        /// Creates a new directed graph.
        /// </summary>
        public DirectedGraph()
        {
        }

        /// <summary>
        /// Adds an edge with specified weight between two vertices and returns
        /// true for success.
        /// </summary>
        public override bool AddEdge(T vertex1, T vertex2, K weight)
        {
            PairValue<T> pair = new PairValue<T>(vertex1, vertex2);
            // Duplicates are appended again, while the weight dictionary keeps a single entry for
            // the pair.
            _edges.Add(pair);
            _weights[pair] = weight;
            return true;
        }

        /// <summary>
        /// Returns a list of adjacent vertices for a specified vertex.
        /// </summary>
        public override IEnumerable<T> AdjacentVertices(T vertex)
        {
            // Each out-edge yields its target, so duplicate edges yield the same target more than
            // once; the scan is linear in the edge count.
            foreach (IPairValue<T> pair in _edges)
            {
                if (pair.First.Equals(vertex))
                {
                    yield return pair.Second;
                }
            }
        }

        /// <summary>
        /// Returns whether two vertices are connected.
        /// </summary>
        public override bool AreAdjacent(T vertex1, T vertex2)
        {
            PairValue<T> pair = new PairValue<T>(vertex1, vertex2);
            // Order matters: the pair (a, b) is not adjacent to (b, a).
            return (_edges.Contains(pair));
        }

        /// <summary>
        /// Returns the number of in and out edges connected to a given vertex.
        /// </summary>
        public override int Degrees(T vertex)
        {
            return InDegrees(vertex) + OutDegrees(vertex);
        }

        /// <summary>
        /// Deletes an edge between two vertices returns true for success.
        /// </summary>
        public override bool DeleteEdge(T vertex1, T vertex2)
        {
            PairValue<T> pair = new PairValue<T>(vertex1, vertex2);
            // Removes one copy of the edge, and its weight entry once no copy is left; reports
            // true even if there was no such edge.
            _edges.Remove(pair);
            if (!_edges.Contains(pair))
                _weights.Remove(pair);
            return true;
        }

        /// <summary>
        /// Returns the weight of an edge between vertex1 and vertex2
        /// </summary>
        public override K GetWeight(T vertex1, T vertex2)
        {
            K result;
            PairValue<T> pair = new PairValue<T>(vertex1, vertex2);
            if (_weights.TryGetValue(pair, out result))
            {
                return result;
            }
            // Throws when no edge exists, rather than returning a default weight.
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns the number of in edges connected to a given vertex.
        /// </summary>
        public override int InDegrees(T vertex)
        {
            int counter = 0;
            foreach (IPairValue<T> pair in _edges)
            {
                // Every edge with this vertex as its target is counted, including duplicates and
                // self-loops.
                if (pair.Second.Equals(vertex))
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// Return the number of out edges connected to a given vertex.
        /// </summary>
        public override int OutDegrees(T vertex)
        {
            int counter = 0;
            foreach (IPairValue<T> pair in _edges)
            {
                if (pair.First.Equals(vertex))
                {
                    counter++;
                }
            }
            return counter;
        }
    }

    /// <summary>
    /// Represents an ordered pair of values in a pair structure.
    /// </summary>
    /// <typeparam name="T">The data type of the Pair structure.</typeparam>
    public class PairValue<T> : IPairValue<T>
    {
        private readonly T _v1;
        private readonly T _v2;                                          // The pair of values in the pair structure.

        /// <summary>
        /// Constructs a new Pair given two items of type T.
        /// </summary>
        /// <param name="v1">The first value in the structure.</param>
        /// <param name="v2">The second value in the structure.</param>
        public PairValue(T v1, T v2)
        {
            _v1 = v1;
            _v2 = v2;
        }

        /// <summary>
        /// Gets the first item of the Pair.
        /// </summary>
        /// <returns>the first element of the pair.</returns>
        public T First
        {
            get { return _v1; }
        }

        /// <summary>
        /// Gets the second item of the Pair.
        /// </summary>
        /// <returns>the second element of the pair.</returns>
        public T Second
        {
            get { return _v2; }
        }

        /// <summary>
        /// Tests whether the given item is contained in the current Pair.
        /// </summary>
        /// <param name="vertex">the item to compare to the the pair.</param>
        /// <returns>true if vertex is in the pair, false otherwise.</returns>
        public bool Contains(T vertex)
        {
            // Throws NullReferenceException for a null vertex when T is a reference type.
            return vertex.Equals(_v1) || vertex.Equals(_v2);
        }

        public override bool Equals(object obj)
        {
            // An exact type match keeps subclasses from ever equalling this pair.
            if (obj == null || obj.GetType() != typeof(PairValue<T>))
            {
                return false;
            }
            PairValue<T> pair = (PairValue<T>)obj;
            return pair._v1.Equals(_v1) && pair._v2.Equals(_v2);
        }

        public override int GetHashCode()
        {
            // The sum is symmetric, so (a, b) and (b, a) share a hash code but do not compare
            // equal; a null element throws here.
            return _v1.GetHashCode() + _v2.GetHashCode();
        }
    }
}
