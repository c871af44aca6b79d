/*
 * Builds a sphere mesh of position-and-normal vertices, then hands it to the base class. All
 * vertices are added first: the bottom pole, each ring of latitude from bottom to top, then the
 * top pole. The index loops that follow compute vertex numbers from that exact order. If vertices
 * are added in any other order, the triangles join the wrong points.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics.Primitives
{
    /// <summary>
    /// A sphere of the given diameter, built from rings of latitude.
    /// </summary>
    public class SpherePrimitive : GeometricPrimitive<VertexPositionNormal>
    {
        public SpherePrimitive(GraphicsDevice graphicsDevice, float diameter) : this(graphicsDevice, diameter, 16)
        {
        }

        /// <summary>
        /// There are tessellation bands of latitude and twice as many segments around. With the
        /// default of 16 that gives 2 + 15 × 32 = 482 vertices and 32 × 3 × 2 + 14 × 32 × 6 = 2880
        /// indices.
        /// </summary>
        public SpherePrimitive(GraphicsDevice graphicsDevice, float diameter, int tessellation) : base()
        {
            int verticalSegments = tessellation;
            int horizontalSegments = tessellation * 2;
            float radius = diameter / 2;

            // The bottom pole, the rings in between, then the top pole.
            AddVertex(new VertexPositionNormal(Vector3.Down * radius, Vector3.Down));
            for (int i = 0; i < verticalSegments - 1; i++)
            {
                // The rings skip both poles. With 16 bands, ring 0 sits at -π/2 + π/16 and ring 14
                // at π/2 - π/16.
                float latitude = ((i + 1) * MathHelper.Pi / verticalSegments) - MathHelper.PiOver2;
                for (int j = 0; j < horizontalSegments; j++)
                {
                    float longitude = j * MathHelper.TwoPi / horizontalSegments;
                    // This is a unit vector, so the same value serves as the normal and, times the
                    // radius, as the position.
                    Vector3 normal = new Vector3((float)(Math.Cos(latitude) * Math.Cos(longitude)),
                        (float)Math.Sin(latitude), (float)(Math.Cos(latitude) * Math.Sin(longitude)));
                    AddVertex(new VertexPositionNormal(normal * radius, normal));
                }
            }
            AddVertex(new VertexPositionNormal(Vector3.Up * radius, Vector3.Up));

            // The fan around the bottom pole.
            for (int i = 0; i < horizontalSegments; i++)
            {
                AddIndex(0);
                // Ring 0 starts at vertex 1, just after the bottom pole. The modulo closes the fan
                // by joining the last segment back to the ring's first vertex.
                AddIndex(1 + (i + 1) % horizontalSegments);
                AddIndex(1 + i);
            }
            // The quads between rings.
            for (int i = 0; i < verticalSegments - 2; i++)
            {
                for (int j = 0; j < horizontalSegments; j++)
                {
                    int nextI = i + 1;
                    int nextJ = (j + 1) % horizontalSegments;
                    // Vertex j of ring i is number 1 + i × horizontalSegments + j. Each quad is
                    // two triangles that share the edge from (i, nextJ) to (nextI, j).
                    AddIndex(1 + i * horizontalSegments + j);
                    AddIndex(1 + i * horizontalSegments + nextJ);
                    AddIndex(1 + nextI * horizontalSegments + j);
                    AddIndex(1 + i * horizontalSegments + nextJ);
                    AddIndex(1 + nextI * horizontalSegments + nextJ);
                    AddIndex(1 + nextI * horizontalSegments + j);
                }
            }
            // The fan around the top pole.
            for (int i = 0; i < horizontalSegments; i++)
            {
                // These indices count back from CurrentVertex. The top pole is the last vertex
                // added, and the last ring lies just before it, so the ring is walked backwards
                // from CurrentVertex - 2.
                AddIndex(CurrentVertex - 1);
                AddIndex(CurrentVertex - 2 - (i + 1) % horizontalSegments);
                AddIndex(CurrentVertex - 2 - i);
            }

            // This runs only after every vertex and index has been added.
            InitialisePrimitive(graphicsDevice);
        }
    }
}
