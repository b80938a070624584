/*
 * Holds the state of one gopher: activity, pause, jump, mouth and death flags, a timer, a position
 * taken from a 2D curve, and a sprite-sheet animator that the jump, bite and kill methods drive. A
 * collision mask decoded once from a colour-coded texture is shared by every gopher, and hit tests
 * map a world point into that mask while allowing for the gopher's position and scale.
 * LoadCollisionData must run before any CheckCollision call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex;
using PrireBex.Animation;

namespace RabidGophers.Game.Logic
{
  class Gopher
  {
    public float Scale = 1.0f;
    public float AnimationSpeed = 1.0f;
    public const float C_POP_Y_OFFSET = 400f;

    /// <summary>
    /// These static fields are shared by every gopher, so all gophers use the same mask and the
    /// most recent load replaces it.
    /// </summary>
    static Vector2 CollisionSize;
    static Vector2 CollisionOrigin;
    static byte[,] CollisionData;

    #region Variables

    public bool IsActive;
    public bool IsPaused;
    public bool IsPopping;
    public bool IsJumping;
    public bool IsMouthOpen;
    public bool IsDead;

    public Vector2 Position;

    public float Timer;
    public Curve2D AnimationCurve;
    public DynamicSpriteSheetAnimator Animator;

    #endregion

    #region Methods

    public static void LoadCollisionData(Texture2D texture)
    {
      CollisionSize.X = texture.Width;
      CollisionSize.Y = texture.Height;
      CollisionOrigin.X = texture.Width * 0.5f;
      CollisionOrigin.Y = texture.Height * 0.5f;
      CollisionData = new byte[texture.Width, texture.Height];

      Color[] pixels = new Color[texture.Width * texture.Height];
      texture.GetData<Color>(pixels);
      for (int i = 0; i < pixels.Length; i++)
      {
        // Pixels come back in row-major order, so with a width of 64 the index 130 maps to x = 2,
        // y = 2.
        int x = i % texture.Width;
        int y = i / texture.Width;

        // Pure red, lime and blue pixels become region codes 1, 2 and 3, and every other colour
        // becomes 0, meaning no hit.
        if (pixels[i] == Color.Red) CollisionData[x, y] = 1;
        else if (pixels[i] == Color.Lime) CollisionData[x, y] = 2;
        else if (pixels[i] == Color.Blue) CollisionData[x, y] = 3;
        else CollisionData[x, y] = 0;
      }
    }

    /// <summary>
    /// Converts the point to mask coordinates by making it relative to the gopher's centre,
    /// shifting by the scaled origin and dividing by Scale. For example, with a 100×100 mask, Scale
    /// 2 and Position (300, 200), the point (320, 200) becomes (20, 0), then (120, 100), then (60,
    /// 50).
    /// </summary>
    public byte CheckCollision(Vector2 worldPoint)
    {
      worldPoint.X -= Position.X;
      worldPoint.Y -= Position.Y;
      worldPoint.X += CollisionOrigin.X * Scale;
      worldPoint.Y += CollisionOrigin.Y * Scale;
      worldPoint.X /= Scale;
      worldPoint.Y /= Scale;
      int x = (int)worldPoint.X;
      int y = (int)worldPoint.Y;
      // Points that fall outside the mask return 0, the same as a miss.
      if (x < 0 || y < 0) return 0;
      if (x >= CollisionSize.X || y >= CollisionSize.Y) return 0;
      return CollisionData[x, y];
    }

    /// <summary>
    /// Resets the gopher
    /// </summary>
    public void Reset()
    {
      IsPaused = false;
      IsDead = false;
      IsActive = false;
      IsJumping = false;
      Timer = 0;
      // Places the gopher at the curve's start, offset by C_POP_Y_OFFSET along Y. This needs
      // AnimationCurve to be set first.
      Position = AnimationCurve.Evaluate(0);
      Position.Y += C_POP_Y_OFFSET;
    }

    public void Jump()
    {
      IsJumping = true;
      IsMouthOpen = true;
      Timer = 0;
      Animator.Play("rabid_gopher_open_01", "rabid_gopher_open_04", false);
    }

    public void Bite()
    {
      IsMouthOpen = false;
      Animator.Play("rabid_gopher_close_01", "rabid_gopher_close_04", false);
    }

    public void Kill(byte headshot = 0)
    {
      IsDead = true;
      // A non-zero headshot gives a 1.5 s timer and any other kill starts at 0. The timer is set
      // even when gore is off.
      Timer = headshot != 0 ? 1.5f : 0.0f;
      if (PrireBex.Settings.Game.EnableGore)
      {
        if (headshot != 0)
        {
          // When gore is on, headshot values 1 to 3 stop the animator on a fixed frame, and any
          // other non-zero value leaves the animator unchanged.
          switch (headshot)
          {
            case 1:
              Animator.IsStopped = true;
              Animator.GoToFrame("gopher_headshot1");
              break;

            case 2:
              Animator.IsStopped = true;
              Animator.GoToFrame("gopher_headshot2");
              break;

            case 3:
              Animator.IsStopped = true;
              Animator.GoToFrame("gopher_headshot3");
              break;
          }
        }
        else
        {
          Animator.Play("rabid_gopher_die_01", "rabid_gopher_die_07", false);
        }
      }
      else
      {
        // With gore off, the headshot value does not affect the animation, so every kill plays the
        // same no-gore sequence.
        Animator.Play("rabid_gopher_dienogore_01", "rabid_gopher_dienogore_03", false);
      }
    }

    #endregion
  }
}
