/*
 * An edge with two integer endpoints and a double weight, all fixed by the constructor.
 */
namespace DijkstraAlg
{
    public class Edge
    {
        public int from { get; private set; }
        public int to { get; private set; }
        public double weight { get; private set; }
 
        public Edge( int from, int to, double weight )
        {
            this.from   = from;
            this.to     = to;
            this.weight = weight;
        }
    }
}
