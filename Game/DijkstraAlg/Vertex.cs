/*
 * A vertex with a fixed 2D position and identifier, plus an integer dist that any code may change
 * and that is zero until set.
 */
using UnityEngine;

namespace DijkstraAlg
{
    public class Vertex
    {
        public Vector2 p { get; private set; }
        public int ident { get; private set; }
        public int dist { get; set; }

        public Vertex( Vector2 p, int ident )
        {
            this.p      = p;
            this.ident  = ident;
        }
    }
}
