/*
 * Shortest paths from one node over a weighted directed graph given as an adjacency matrix, where
 * graph[from, to] is the length of the edge and a length of zero or less means no edge. Compute
 * fills path with the predecessor of every node on its shortest path from the source: following
 * path from a node walks back towards the source. The source and the nodes it cannot reach have
 * the predecessor -1.
 */
using System.Collections.Generic;

namespace DijkstraAlg
{
    public class Dijkstra
    {
        public static int[] path = new int[0];

        public static void Compute( float[,] graph, int source )
        {
            int nodeCount = graph.GetLength( 0 );
            path = new int[ nodeCount ];
            double[] dist = new double[ nodeCount ];
            bool[] done = new bool[ nodeCount ];
            for( int i = 0; i < nodeCount; ++i )
            {
                path[ i ] = -1;
                dist[ i ] = double.PositiveInfinity;
            }
            if( source < 0 || source >= nodeCount )
            {
                return;
            }
            dist[ source ] = 0;

            // Nodes waiting to be settled, ordered by their distance when they were queued; a node
            // queued again with a shorter distance leaves a stale entry that is skipped.
            PriorityQueue<int, double> queue = new PriorityQueue<int, double>();
            queue.Enqueue( source, 0 );
            int node;
            double nodeDist;
            while( queue.TryDequeue( out node, out nodeDist ) )
            {
                if( done[ node ] )
                {
                    continue;
                }
                done[ node ] = true;

                for( int next = 0; next < graph.GetLength( 1 ) && next < nodeCount; ++next )
                {
                    float weight = graph[ node, next ];
                    if( weight <= 0 || done[ next ] )
                    {
                        continue;
                    }
                    double nextDist = dist[ node ] + weight;
                    if( nextDist < dist[ next ] )
                    {
                        dist[ next ] = nextDist;
                        path[ next ] = node;
                        queue.Enqueue( next, nextDist );
                    }
                }
            }
        }
    }
}
