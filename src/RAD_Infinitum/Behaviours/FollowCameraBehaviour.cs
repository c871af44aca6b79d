/*
 * Eases a camera entity each frame toward a point behind and above its owner, and leaves the
 * camera's rotation unchanged.
 */
using Microsoft.Xna.Framework;

using TalmeVo.Framework;
using TalmeVo.Framework.AI;

namespace RAD_Infinitum.Behaviours
{
  public class FollowCameraBehaviour : IBehaviour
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

    public FollowCameraBehaviour(Entity camera, float distance)
    {
      _active = true;
      _camera = camera;
      _distance = distance;
    }

    // IBehaviour
    public void Apply(GameTime gameTime, Entity owner)
    {
      var ownerPos = owner.Transform.Position;
      var ownerRot = owner.Transform.Rotation;
      var forward = Matrix.CreateFromYawPitchRoll(ownerRot.Y, ownerRot.X, 0.0f).Forward;
      var up = Matrix.CreateFromYawPitchRoll(ownerRot.Y, ownerRot.X, 0.0f).Up;
      // The goal is distance units back along the owner's yaw-and-pitch forward axis and six times
      // distance up, so distance 10 gives 10 back and 60 up. A blend of twice the frame time,
      // about 0.033 at 60 fps, closes roughly 3% of the gap per frame.
      _camera.Transform.Position = Vector3.Lerp(
        _camera.Transform.Position, 
        ownerPos - _distance * forward + up * _distance * 6.0f, 
        (float)(gameTime.ElapsedGameTime.TotalSeconds * 2.0f));
    }
  }
}
