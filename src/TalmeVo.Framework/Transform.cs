/*
 * Holds a pivot, position, Euler rotation and scale, and turns them into a world matrix on demand.
 * Setters only mark the matrices stale, and GetMatrix and GetRotationMatrix rebuild them when
 * needed, so many reads after one change cost a single rebuild. The operators combine the matrices
 * of two transforms.
 */
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework
{
    public class Transform
    {
        #region Field Region

        private Vector3 _centre;
        private Vector3 _position;
        private Vector3 _rotation;
        private Matrix _rotationMatrix;
        private Vector3 _scale;
        private Matrix _transformMatrix;
        private bool _updateNeeded;

        #endregion

        #region Property Region

        public Vector3 Centre { get { return _centre; } set { _centre = value; _updateNeeded = true; } }

        public Vector3 Position { get { return _position; } set { _position = value; _updateNeeded = true; } }

        public Vector3 Rotation { get { return _rotation; } set { _rotation = value; _updateNeeded = true; } }

        public Vector3 Scale { get { return _scale; } set { _scale = value; _updateNeeded = true; } }

        #endregion

        #region Constructor Region

        public Transform()
        {
            _centre = Vector3.Zero;
            _position = Vector3.Zero;
            _rotation = Vector3.Zero;
            // Scale starts at one so that a new transform is the identity.
            _scale = Vector3.One;

            _transformMatrix = Matrix.Identity;
            _rotationMatrix = Matrix.Identity;

            _updateNeeded = true;
        }

        #endregion

        #region Method Region

        public Transform Clone()
        {
            var transform = new Transform();

            transform._centre = this._centre;
            transform._position = this._position;
            transform._rotation = this._rotation;
            transform._scale = this._scale;

            // The matrices are built here, so the clone starts with its stale flag cleared.
            transform.UpdateMatrices();

            return transform;
        }

        public Matrix GetMatrix()
        {
            if (_updateNeeded){UpdateMatrices();}
            return _transformMatrix;
        }

        public Matrix GetRotationMatrix()
        {
            if (_updateNeeded){UpdateMatrices();}
            // Built afresh from the current angles: yaw from Y, pitch from X, roll from Z.
            return Matrix.CreateFromYawPitchRoll(_rotation.Y, _rotation.X, _rotation.Z);
        }

        private void UpdateMatrices()
        {
            // Row-vector order: move the centre to the origin, scale, rotate, then translate, so
            // Centre is the pivot. E.g. with centre (1,0,0), scale 2 and no rotation or position,
            // point (2,0,0) becomes (1,0,0) and then (2,0,0).
            _transformMatrix = Matrix.CreateTranslation(-_centre) * Matrix.CreateScale(_scale) *
                               Matrix.CreateFromYawPitchRoll(_rotation.Y, _rotation.X, _rotation.Z) *
                               Matrix.CreateTranslation(_position);

            _rotationMatrix = Matrix.CreateFromYawPitchRoll(_rotation.Y, _rotation.X, _rotation.Z);

            _updateNeeded = false;
        }

        #endregion

        #region Operator Region

        public static explicit operator Matrix(Transform transform)
        {
            return transform.GetMatrix();
        }

        public static Matrix operator +(Transform x, Transform y)
        {
            // An element-by-element sum of the two matrices, not a combined transform.
            return x.GetMatrix() + y.GetMatrix();
        }

        public static Matrix operator -(Transform x, Transform y)
        {
            return x.GetMatrix() - y.GetMatrix();
        }

        public static Matrix operator *(Transform x, Transform y)
        {
            // A matrix product: applied to row vectors, x's transform acts first, then y's.
            return x.GetMatrix() * y.GetMatrix();
        }

        public static Matrix operator /(Transform x, Transform y)
        {
            // Division is element by element.
            return x.GetMatrix() / y.GetMatrix();
        }

        #endregion
    }
}
