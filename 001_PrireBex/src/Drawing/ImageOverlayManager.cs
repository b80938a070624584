using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Animation;
using PrireBex.Game;

namespace PrireBex.Drawing
{
    /// <summary>
    /// Defines a displayed handler for fullscreen imagery. The image is animated to fadein, and binds a set of input bindings while the 
    /// overlay is active.
    /// </summary>
    public class ImageOverlayManager : IAnimatable
    {
                private const float C_FADE_DELAY = 0.25f;
                private static Color BackgroundOverlayColorBase = new Color(0, 0, 0, 200);

                /// <summary>
                /// Gets or sets whether the background overlay is drawn
                /// </summary>
                public bool EnableBackground = true;

                public Color BackgroundOverlayColor = BackgroundOverlayColorBase;
                private Rectangle BackgroundOverlayRectangle = new Rectangle(0, 0, 1280, 720);

                public Color ActiveOverlayColor = Color.TransparentWhite;

                private GameModule ParentModule;

                private Queue<ImageOverlay> OverlayQueue = new Queue<ImageOverlay>();

                private Texture2D BackgroundOverlay;
                private ImageOverlay ActiveOverlay;

                public bool IsOverlayActive
                {
                    get;
                    private set;
                }

                public bool IsChangeActive
                {
                    get;
                    private set;
                }

                #region IAnimatable Members

                public string[] AnimatableFields
                {
                    get
                    {
                        return m_animatable_fields;
                    }
                }

                private string[] m_animatable_fields = new string[] { "ActiveOverlayColor", "BackgroundOverlayColor" };

                public void Animate(string property, float value)
                {
                    throw new NotImplementedException("This property has not been implemented for animation!");
                }

                public void Animate(string property, Vector2 value)
                {
                    throw new NotImplementedException("This property has not been implemented for animation!");
                }

                public void Animate(string property, Vector3 value)
                {
                    throw new NotImplementedException("This property has not been implemented for animation!");
                }

                public void Animate(string property, Vector4 value)
                {
                    if (property == m_animatable_fields[0])
                        ActiveOverlayColor = new Color(value);
                    else if (property == m_animatable_fields[1])
                        BackgroundOverlayColor = new Color(value);
                    else
                        throw new NotImplementedException("This property has not been implemented for animation!");
                }

                #endregion

                /// <summary>
                ///   Initializes a new instance of the <see cref="ImageOverlayManager"/> class.
                /// </summary>
                /// <param name="parentModule">The game module using this manager</param>
                public ImageOverlayManager(GameModule parentModule)
                {
                    ParentModule = parentModule;
                    BackgroundOverlay = ParentModule.Content.Load<Texture2D>(ResourcePool.Shared, "Textures\\Interface\\white_1px");
                }

                /// <summary>
                ///   Pushes a new image overlay to the overlay queue for display
                /// </summary>
                /// <param name="newOverlay">The new image overlay to be displayed</param>
                public void PushOverlay(Texture2D newOverlay)
                {
                    PushOverlay(newOverlay, ButtonType.A, null, false);
                }
                
                /// <summary>
                ///   Pushes a new image overlay to the overlay queue for display
                /// </summary>
                /// <param name="newOverlay">The new image overlay to be displayed</param>
                /// <param name="skipFadeIn">If true, skips the fadein effect for the image</param>
                public void PushOverlay(Texture2D newOverlay, bool skipFadeIn)
                {
                    PushOverlay(newOverlay, ButtonType.A, null, skipFadeIn);
                }

                /// <summary>
                ///   Pushes a new image overlay to the overlay queue for display, with new input bindings
                /// </summary>
                /// <param name="newOverlay">The new image overlay to be displayed</param>
                /// <param name="popButton">The button to be listened for, to pop this overlay from the overlay queue</param>
                /// <param name="inputBindings">The input bindings to be used with this image overlay</param>
                /// <param name="skipFadeIn">If true, skips the fadein effect for the image</param>
                public void PushOverlay(Texture2D newOverlay, ButtonType? popButton, ButtonBindingCollection inputBindings, bool skipFadeIn = false)
                {
                    PushOverlay(newOverlay, new Vector2(640 - (newOverlay.Width * 0.5f), 360 - (newOverlay.Height * 0.5f)), popButton, inputBindings, skipFadeIn);
                }

                /// <summary>
                ///   Pushes a new image overlay to the overlay queue for display
                /// </summary>
                /// <param name="newOverlay">The new image overlay to be displayed</param>
                /// <param name="position">The position of where the image overlay should be drawn</param>
                /// <param name="popButton">The button to be listened for, to pop this overlay from the overlay queue</param>
                /// <param name="inputBindings">The input bindings to be used with this image overlay</param>
                /// <param name="skipFadeIn">If true, skips the fadein effect for the image</param>
                public void PushOverlay(Texture2D newOverlay, Vector2 position, ButtonType? popButton, ButtonBindingCollection inputBindings, bool skipFadeIn)
                {
                    ImageOverlay io = new ImageOverlay();
                    io.Texture = newOverlay;
                    io.Position = position;
                    io.PopButton = popButton;
                    io.InputBindings = inputBindings;
                    io.SkipFadeIn = skipFadeIn;

                    OverlayQueue.Enqueue(io);
                }

                /// <summary>
                ///   Terminiates the currently displayed image overlay
                /// </summary>
                public void PopOverlay()
                {
                    if (IsOverlayActive && !IsChangeActive)
                    {
                        IsChangeActive = true;

                        if (OverlayQueue.Count > 0)
                            ParentModule.Animator.Animate(this,
                                                          "ActiveOverlayColor",
                                                          Microsoft.Xna.Framework.Color.White,
                                                          Microsoft.Xna.Framework.Color.TransparentWhite,
                                                          C_FADE_DELAY,
                                                          () =>
                                                          {
                                                              ActiveOverlay = OverlayQueue.Dequeue();
                                                              ParentModule.Animator.Animate(this,
                                                                                            "ActiveOverlayColor",
                                                                                            Microsoft.Xna.Framework.Color.TransparentWhite,
                                                                                            Microsoft.Xna.Framework.Color.White,
                                                                                            C_FADE_DELAY,
                                                                                            () =>
                                                                                            {
                                                                                                IsChangeActive = false;
                                                                                            });
                                                          });
                        else
                        {
                            ParentModule.Animator.Animate(this, "BackgroundOverlayColor", BackgroundOverlayColorBase, Microsoft.Xna.Framework.Color.TransparentBlack, C_FADE_DELAY);
                            ParentModule.Animator.Animate(this,
                                                          "ActiveOverlayColor",
                                                          Microsoft.Xna.Framework.Color.White,
                                                          Microsoft.Xna.Framework.Color.TransparentWhite,
                                                          C_FADE_DELAY,
                                                          () =>
                                                          {
                                                              IsChangeActive = false;
                                                              IsOverlayActive = false;
                                                          });
                        }
                    }
                }
                
                /// <summary>
                ///   Update routine for the overlay management logic
                /// </summary>
                public void Update(float elapsed)
                {
                    if (!IsOverlayActive && OverlayQueue.Count > 0)
                    {
                        // Prepare a new overlay change
                        IsOverlayActive = true;
                        IsChangeActive = true;

                        // Dequeue first image in overlay queue
                        ActiveOverlay = OverlayQueue.Dequeue();

                        // Enter fade in animation
                        if (ActiveOverlay.SkipFadeIn)
                        {
                            BackgroundOverlayColor = BackgroundOverlayColorBase;
                            ActiveOverlayColor = Color.White;

                            IsChangeActive = false;
                        }
                        else
                        {
                            BackgroundOverlayColor = Color.TransparentBlack;

                            ParentModule.Animator.Animate(this, "BackgroundOverlayColor", Color.TransparentBlack, BackgroundOverlayColorBase, C_FADE_DELAY);

                            // Fade in image
                            ActiveOverlayColor = Color.TransparentWhite;
                            ParentModule.Animator.Animate(this,
                                                          "ActiveOverlayColor",
                                                          Microsoft.Xna.Framework.Color.TransparentWhite,
                                                          Microsoft.Xna.Framework.Color.White,
                                                          C_FADE_DELAY,
                                                          () =>
                                                          {
                                                              IsChangeActive = false;
                                                          });
                        }
                    }
                    else if (IsOverlayActive) // If the overlay is active, but the image is diposed, remove the image.
                    {
                        if (ActiveOverlay.Texture.IsDisposed)
                            PopOverlay();
                    }

                    if (IsOverlayActive && ActiveOverlay.InputBindings != null)
                        ActiveOverlay.InputBindings.HandleInput(GameModule.MasterPlayerInput);

                    if (IsOverlayActive && ActiveOverlay.PopButton != null && GameModule.MasterPlayerInput.IsButtonNewlyPressed(ActiveOverlay.PopButton.Value))
                            PopOverlay();
                }

                /// <summary>
                ///   Draws the current active overlay images
                /// </summary>
                public void Draw()
                {
                    if (IsOverlayActive && !ActiveOverlay.Texture.IsDisposed)
                    {
                        if (EnableBackground)
                            ParentModule.SpriteBatch.Draw(BackgroundOverlay, BackgroundOverlayRectangle, BackgroundOverlayColor);

                        ParentModule.SpriteBatch.Draw(ActiveOverlay.Texture, ActiveOverlay.Position, ActiveOverlayColor);
                    }
                }
    }

    /// <summary>
    ///   Defines the image overlay
    /// </summary>
    class ImageOverlay
    {
        public Texture2D Texture;
        public Vector2 Position;

        public ButtonType? PopButton;
        public ButtonBindingCollection InputBindings;
        public bool SkipFadeIn;
    }
}
