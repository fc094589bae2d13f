/*
 * The predecessor of every node on its shortest path from a source: following path from a node
 * walks back towards the source. Its readers (ValbezoPath) only read it; nothing here fills it.
 */
namespace DijkstraAlg
{
    public class Dijkstra
    {
        public static int[] path = new int[0];
    }
}
