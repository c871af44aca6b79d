/*
 * Orbits a camera around its owner at a steady rate and keeps it turned toward the owner.
 */
using Microsoft.Xna.Framework;

using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.AI.Behaviours;

namespace RAD_Infinitum.Behaviours
{
  public class ShowroomCameraBehaviour : IBehaviour
  {
    private bool _active;
    private Entity _camera;
    private float _distance;
    private float _yaw;

    // IBehaviour
    public bool Active
    {
      get { return _active; }
      set { _active = value; }
    }

    public float Yaw { get { return _yaw; } set { _yaw = value; } }

    public ShowroomCameraBehaviour(Entity camera, float distance)
    {
      _active = true;
      _camera = camera;
      _distance = distance;
      _yaw = 0.0f;
    }

    // IBehaviour
    public void Apply(GameTime gameTime, Entity owner)
    {
      // The step is 0.2·π² times the frame time, about 1.97 rad per second, so one orbit takes
      // just over three seconds. Subtracting 2π keeps the angle in range without losing the
      // excess.
      _yaw += (MathHelper.Pi * (float)gameTime.ElapsedGameTime.TotalSeconds) * 0.2f * MathHelper.Pi;
      if (_yaw > MathHelper.TwoPi)
        _yaw -= MathHelper.TwoPi;

      var ownerPos = owner.Transform.Position;
      var ownerRot = owner.Transform.Rotation;
      // Only yaw is used, so the camera stays level with the owner at fifty times distance away,
      // eased in at twice the frame time.
      var forward = Matrix.CreateFromYawPitchRoll(ownerRot.Y + _yaw, 0.0f, 0.0f).Forward;
      _camera.Transform.Position = Vector3.Lerp(
        _camera.Transform.Position, 
        ownerPos - _distance * forward * 50, 
        (float)(gameTime.ElapsedGameTime.TotalSeconds * 2.0f));

      // A new facing behaviour created on each call points the camera at the owner with spin speed
      // 1.0.
      var faceEntity = new FaceEntity(owner);
      faceEntity.SpinSpeed = 1.0f;
      faceEntity.Apply(gameTime, _camera);
    }
  }
}
