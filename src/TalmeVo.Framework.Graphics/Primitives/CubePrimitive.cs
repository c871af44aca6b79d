/*
 * Builds a cube centred on the origin, with edge length size, from six square faces. Each face is
 * two triangles with its own outward normal, so every face is flat-shaded. That gives 24 vertices
 * and 36 indices, handed to InitialisePrimitive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework.Graphics.Primitives
{ 
    public class CubePrimitive : GeometricPrimitive<VertexPositionNormal>
    {
        public CubePrimitive(GraphicsDevice graphicsDevice, float size) : base()
        {
            Vector3[] normals = new Vector3[]
            {
                new Vector3(0, 0, 1),
                new Vector3(0, 0, -1),
                new Vector3(1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, -1, 0),
            };

            // Create each face in turn.
            foreach (Vector3 normal in normals)
            {
                // Get two vectors perpendicular to the face normal and to each other.
                Vector3 side1 = new Vector3(normal.Y, normal.Z, normal.X);
                // For normal (0,0,1), side1 is (0,1,0) and side2 is (-1,0,0), so the first corner
                // is (1,-1,1) scaled by size/2.
                Vector3 side2 = Vector3.Cross(normal, side1);

                // Indices are taken from CurrentVertex before this face's four vertices are added,
                // so offsets 0 to 3 from it refer to the four vertices added below.
                AddIndex(CurrentVertex + 0);
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 2);

                AddIndex(CurrentVertex + 0);
                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex + 3);

                AddVertex(new VertexPositionNormal((normal - side1 - side2) * size / 2, normal));
                AddVertex(new VertexPositionNormal((normal - side1 + side2) * size / 2, normal));
                AddVertex(new VertexPositionNormal((normal + side1 + side2) * size / 2, normal));
                AddVertex(new VertexPositionNormal((normal + side1 - side2) * size / 2, normal));
            }

            InitialisePrimitive(graphicsDevice);
        }
    }
}
