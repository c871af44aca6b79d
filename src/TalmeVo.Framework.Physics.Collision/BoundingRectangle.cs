/*
 * Holds an axis-aligned 2D box as a float position and size and answers edge queries, point
 * containment and overlap. Containment works on the floats with all four edges included, while
 * overlap and the implicit conversion first cut each field to an int and use the framework
 * Rectangle.
 */
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.Physics.Collision
{
    public struct BoundingRectangle
    {
        private Vector2 _position;
        private Vector2 _size;

        public float Bottom
        {
            get { return _position.Y + _size.Y; }
        }
        public float Height
        {
            get { return _size.Y; }
        }
        public float Left
        {
            get { return _position.X; }
        }
        public float Right
        {
            get { return _position.X + _size.X; }
        }
        public float Top
        {
            get { return _position.Y; }
        }
        public float Width
        {
            get { return _size.X; }
        }
        public float X
        {
            get { return _position.X; }
        }
        public float Y
        {
            get { return _position.Y; }
        }

        public BoundingRectangle(Rectangle rectangle)
        {
            // Both fields are given a value first because a struct constructor must assign a field
            // before its X and Y can be written one at a time.
            _position = new Vector2();
            _size = new Vector2();

            _position.X = rectangle.X;
            _position.Y = rectangle.Y;

            _size.X = rectangle.Width;
            _size.Y = rectangle.Height;
        }
        public BoundingRectangle(float x, float y, float width, float height)
        {
            _position = new Vector2(x, y);
            _size = new Vector2(width, height);
        }

        public bool Contains(Vector2 point)
        {
            bool contains = false;

            // Edges count as inside: for a box at 0,0 of size 10, the point (10, 5) is contained.
            if (point.X >= _position.X && point.X <= (_position.X + _size.X) && point.Y >= _position.Y && point.Y <= (_position.Y + _size.Y))
            {
                return true;
            }

            return contains;
        }
        public bool Intersects(BoundingRectangle other)
        {
            // Each float is cast to int, dropping its fraction, and the framework test counts only
            // overlap with area. Boxes at x 0 and x 10, each 10 wide, share the edge x = 10 yet do
            // not intersect, and a width of 0.9 becomes 0.
            Rectangle rectangle = new Rectangle((int)_position.X, (int)_position.Y, (int)_size.X, (int)_size.Y);
            Rectangle otherRectangle = new Rectangle((int)other._position.X, (int)other._position.Y, (int)other._size.X, (int)other._size.Y);

            return rectangle.Intersects(otherRectangle);
        }
        public override string ToString()
        {
            return "BoundingRectangle " + X + ", " + Y + ", " + Width + ", " + Height + ".";
        }

        public static implicit operator Rectangle(BoundingRectangle rectangle)
        {
            return new Rectangle((int)rectangle._position.X, (int)rectangle._position.Y, (int)rectangle._size.X, (int)rectangle._size.Y);
        }
    }
}
