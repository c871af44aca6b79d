/*
 * Eases a camera entity toward a point behind and above its owner, and copies the owner's full
 * rotation onto it on each call.
 */
using Microsoft.Xna.Framework;

using TalmeVo.Framework;
using TalmeVo.Framework.AI;

namespace RAD_Infinitum.Behaviours
{
  public class OWCameraBehaviour : IBehaviour
  {
    private bool _active;
    private Entity _camera;
    private float _distance;

    // IBehaviour
    public bool Active
    {
      get { return _active; }
      set { _active = value; }
    }

    public OWCameraBehaviour(Entity cameraEntity, float distance)
    {
      _active = true;
      _camera = cameraEntity;
      _distance = distance;
    }

    // IBehaviour
    public void Apply(GameTime gameTime, Entity owner)
    {
      var ownerPos = owner.Transform.Position;
      var ownerRot = owner.Transform.Rotation;
      var forward = Matrix.CreateFromYawPitchRoll(ownerRot.Y, ownerRot.X, 0.0f).Forward;
      var up = Matrix.CreateFromYawPitchRoll(ownerRot.Y, ownerRot.X, 0.0f).Up;
      // Roll is left out of the axes, so the offset follows only yaw and pitch. With distance 10
      // the goal is 10 units back and 60 up, approached at twice the frame time per call.
      _camera.Transform.Position = Vector3.Lerp(
        _camera.Transform.Position, 
        ownerPos - _distance * forward + up * _distance * 6.0f, 
        (float)(gameTime.ElapsedGameTime.TotalSeconds * 2.0f));
      // The rotation is copied directly without easing, so it snaps to the owner's rotation while
      // the position lags behind.
      _camera.Transform.Rotation = owner.Transform.Rotation;
    }
  }
}
