/*
 * Runs a gopher-sniping round. Thirteen gophers sit at fixed holes, pop up at random, idle for a
 * pop delay and then jump off the top of the screen, while the player steers a reticle with either
 * stick and fires to kill them. The constructor builds each gopher's position curve. Activate
 * loads content, preloads particle effects, attaches animators and calls Reset. Update advances
 * the clock, input, each gopher's state and spawning every frame. Draw layers garden textures
 * between gopher rows, applies the scope post-process, and then overlays the reticle, popup and
 * timer. The first jump freezes the clock, shooting and spawning. When the last jumper leaves, the
 * popup is shown, and its finish callback opens the time dialog with Duration.
 */
using System;
using System.Linq;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Drawing.Sprites;
using PrireBex.Animation;
using PrireBex.Game;
using PrireBex.Game.Entities.Objects.Emitters;
using PrireBex.Game.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using RabidGophers.Game.Effects.Post.Scope;
using PrireBex.Settings;

namespace RabidGophers.Game.Logic.GopherSnipe
{
	/// <summary>
	/// Handles game logic for Gopher Snipe game type.
	/// </summary>
	internal class Logic : RabidGophersLogic
	{
		#region Constants
			/// <summary>
			/// Seconds between shots. After each shot, ShootDelay counts down from this value
			/// before fire input is read again.
			/// </summary>
			const float C_SHOOT_DELAY = 0.25f;

			/// <summary>
			/// Starting gap in seconds between spawn attempts. SpawnDelay shrinks from here but
			/// never below C_MIN_SPAWN_DELAY.
			/// </summary>
			const float C_BASE_SPAWN_DELAY = 4f;

			const float C_MIN_SPAWN_DELAY = 0.75f;

			/// <summary>
			/// Starting idle time in seconds that a popped gopher waits before jumping. PopDelay
			/// shrinks from here but never below C_MIN_POP_DELAY.
			/// </summary>
			const float C_BASE_POP_DELAY = 5f;

			const float C_MIN_POP_DELAY = 2f;

			/// <summary>
			/// Negative rate used each frame to shrink both SpawnDelay and PopDelay in proportion
			/// to SpawnDelay.
			/// </summary>
			const float C_DELAY_ACCELERATION = -0.025f;
		#endregion

		#region Private Members
			/// <summary>
			/// Set when any gopher starts its jump. While it is true, Update stops the clock,
			/// reticle, shooting, idle countdowns and spawning. Only Reset clears it.
			/// </summary>
			private bool IsJumping = false;

			private Mission BackgroundMission;

			private Texture2D SceneInstructions;

			private Texture2D GardenLayer1Texture;

			private Texture2D GardenLayer2Texture;

			private Texture2D GardenLayer3Texture;

			private Texture2D GardenLayer4Texture;

			private Texture2D GardenLayer5Texture;

			private DynamicSpriteSheet GopherSheet;

			private Vector2 GopherOrigin;

			private SoundEffect GopherPopupSound;

			private SoundEffect GopherJumpSound;

			private SoundEffect SniperSound;

			private SoundEffect SniperNoGoreSound;

			private ScopeEffect ScopeShader;

			private GopherScreen GopherPopup = new GopherScreen();

			private Reticle Reticle = new Reticle();

			/// <summary>
			/// Thirteen fixed holes, each filled in the constructor. Draw relies on these indices
			/// to put each gopher behind the right garden layer: 8 to 12 at the back, then 6 and 7,
			/// then 3 to 5, with 0 to 2 in front.
			/// </summary>
			private Gopher[] Gophers = new Gopher[13];

			/// <summary>
			/// Full 1280x720 region passed to the level background draw.
			/// </summary>
			private RectangleF Clip = new RectangleF(0f, 0f, 1280f, 720f);
		#endregion

		#region Public Properties
			/// <summary>
			/// Guards both Update and Draw. Activate sets it only after all content is loaded, and
			/// DeActivate clears it.
			/// </summary>
			public bool IsActive { get; protected set; }

			private float SpawnDelay = C_BASE_SPAWN_DELAY;

			/// <summary>
			/// Counts down in seconds to the next spawn attempt and is refilled from SpawnDelay.
			/// </summary>
			private float SpawnTimer = C_BASE_SPAWN_DELAY;

			/// <summary>
			/// Read when a gopher finishes popping and copied into its Timer, so gophers that pop
			/// later get shorter idle times.
			/// </summary>
			private float PopDelay = C_BASE_POP_DELAY;

			/// <summary>
			/// Remaining shot cooldown. Reset sets it to 0, so the first shot is available at once.
			/// </summary>
			private float ShootDelay = C_SHOOT_DELAY;
		#endregion
			
		#region Constructor
			public Logic(RabidGophersModule module)
				: base(module)
			{

				// Initialize
				ScopeShader = new ScopeEffect(module);

				// When the popup finishes showing, waits one second, then opens the time dialog
				// with this round's Duration unless the dialog is already open.
				GopherPopup.OnGopherShowFinished = () => {

					ParentModule.TaskScheduler.ScheduleTask(1f, () => {

						if(!ParentModule.TimeDialog.IsActive)
						{
							ParentModule.TimeDialog.Show(this.Duration, RabidGophersGameType.GopherSnipe);
						}
					}, false);
				};

				#region Gophers
					// Every gopher curve starts at its hole at t 0, dips 10 pixels lower at t 0.2,
					// and ends far above the screen at t 1. Elsewhere, Evaluate(0) is reused as
					// the hole position. Front rows use larger Scale values and back rows smaller
					// ones.
					this.Gophers[0] = new Gopher();
					this.Gophers[0].Scale = 0.9f;
					this.Gophers[0].AnimationSpeed = 2f;
					this.Gophers[0].AnimationCurve = new Curve2D();
					this.Gophers[0].AnimationCurve.AddKey(0f, new Vector2(250f,  545f));
					this.Gophers[0].AnimationCurve.AddKey(0.2f, new Vector2(250f,  555f));
					this.Gophers[0].AnimationCurve.AddKey(1f, new Vector2(250f, -250f));
					// Tangents are computed after all three keys are added, so any extra key must
					// be added before this call.
					this.Gophers[0].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[1] = new Gopher();
					this.Gophers[1].Scale = 0.9f;
					this.Gophers[1].AnimationSpeed = 2f;
					this.Gophers[1].AnimationCurve = new Curve2D();
					this.Gophers[1].AnimationCurve.AddKey(0f, new Vector2(618f,  573f));
					this.Gophers[1].AnimationCurve.AddKey(0.2f, new Vector2(618f,  583f));
					this.Gophers[1].AnimationCurve.AddKey(1f, new Vector2(618f, -250f));
					this.Gophers[1].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[2] = new Gopher();
					this.Gophers[2].Scale = 0.9f;
					this.Gophers[2].AnimationSpeed = 2f;
					this.Gophers[2].AnimationCurve = new Curve2D();
					this.Gophers[2].AnimationCurve.AddKey(0f, new Vector2(957f,  548f));
					this.Gophers[2].AnimationCurve.AddKey(0.2f, new Vector2(957f,  558f));
					this.Gophers[2].AnimationCurve.AddKey(1f, new Vector2(957f, -250f));
					this.Gophers[2].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[3] = new Gopher();
					this.Gophers[3].Scale = 0.8f;
					this.Gophers[3].AnimationSpeed = 2f;
					this.Gophers[3].AnimationCurve = new Curve2D();
					this.Gophers[3].AnimationCurve.AddKey(0f, new Vector2(442f,  437f));
					this.Gophers[3].AnimationCurve.AddKey(0.2f, new Vector2(442f,  447f));
					this.Gophers[3].AnimationCurve.AddKey(1f, new Vector2(442f, -300f));
					this.Gophers[3].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[4] = new Gopher();
					this.Gophers[4].Scale = 0.8f;
					this.Gophers[4].AnimationSpeed = 2f;
					this.Gophers[4].AnimationCurve = new Curve2D();
					this.Gophers[4].AnimationCurve.AddKey(0f, new Vector2(731f,  474f));
					this.Gophers[4].AnimationCurve.AddKey(0.2f, new Vector2(731f,  484f));
					this.Gophers[4].AnimationCurve.AddKey(1f, new Vector2(731f, -300f));
					this.Gophers[4].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[5] = new Gopher();
					this.Gophers[5].Scale = 0.8f;
					this.Gophers[5].AnimationSpeed = 2f;
					this.Gophers[5].AnimationCurve = new Curve2D();
					this.Gophers[5].AnimationCurve.AddKey(0f, new Vector2(1026f,  460f));
					this.Gophers[5].AnimationCurve.AddKey(0.2f, new Vector2(1026f,  470f));
					this.Gophers[5].AnimationCurve.AddKey(1f, new Vector2(1026f, -300f));
					this.Gophers[5].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[6] = new Gopher();
					this.Gophers[6].Scale = 0.6f;
					this.Gophers[6].AnimationSpeed = 2f;
					this.Gophers[6].AnimationCurve = new Curve2D();
					this.Gophers[6].AnimationCurve.AddKey(0f, new Vector2(252f,  379f));
					this.Gophers[6].AnimationCurve.AddKey(0.2f, new Vector2(252f,  389f));
					this.Gophers[6].AnimationCurve.AddKey(1f, new Vector2(252f, -300f));
					this.Gophers[6].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[7] = new Gopher();
					this.Gophers[7].Scale = 0.6f;
					this.Gophers[7].AnimationSpeed = 2f;
					this.Gophers[7].AnimationCurve = new Curve2D();
					this.Gophers[7].AnimationCurve.AddKey(0f, new Vector2(705f,  379f));
					this.Gophers[7].AnimationCurve.AddKey(0.2f, new Vector2(705f,  389f));
					this.Gophers[7].AnimationCurve.AddKey(1f, new Vector2(705f, -400f));
					this.Gophers[7].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[8] = new Gopher();
					this.Gophers[8].Scale = 0.6f;
					this.Gophers[8].AnimationSpeed = 2f;
					this.Gophers[8].AnimationCurve = new Curve2D();
					this.Gophers[8].AnimationCurve.AddKey(0f, new Vector2(511f,  332f));
					this.Gophers[8].AnimationCurve.AddKey(0.2f, new Vector2(511f,  342f));
					this.Gophers[8].AnimationCurve.AddKey(1f, new Vector2(511f, -400f));
					this.Gophers[8].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[9] = new Gopher();
					this.Gophers[9].Scale = 0.6f;
					this.Gophers[9].AnimationSpeed = 2f;
					this.Gophers[9].AnimationCurve = new Curve2D();
					this.Gophers[9].AnimationCurve.AddKey(0f, new Vector2(953f,  341f));
					this.Gophers[9].AnimationCurve.AddKey(0.2f, new Vector2(953f,  351f));
					this.Gophers[9].AnimationCurve.AddKey(1f, new Vector2(953f, -400f));
					this.Gophers[9].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[10] = new Gopher();
					this.Gophers[10].Scale = 0.45f;
					this.Gophers[10].AnimationSpeed = 2f;
					this.Gophers[10].AnimationCurve = new Curve2D();
					this.Gophers[10].AnimationCurve.AddKey(0f, new Vector2(375f,  292f));
					this.Gophers[10].AnimationCurve.AddKey(0.2f, new Vector2(375f,  302f));
					this.Gophers[10].AnimationCurve.AddKey(1f, new Vector2(375f, -500f));
					this.Gophers[10].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[11] = new Gopher();
					this.Gophers[11].Scale = 0.45f;
					this.Gophers[11].AnimationSpeed = 2f;
					this.Gophers[11].AnimationCurve = new Curve2D();
					this.Gophers[11].AnimationCurve.AddKey(0f, new Vector2(640f,  297f));
					this.Gophers[11].AnimationCurve.AddKey(0.2f, new Vector2(640f,  307f));
					this.Gophers[11].AnimationCurve.AddKey(1f, new Vector2(640f, -500f));
					this.Gophers[11].AnimationCurve.ComputeTangents(CurveTangent.Smooth);

					this.Gophers[12] = new Gopher();
					this.Gophers[12].Scale = 0.45f;
					this.Gophers[12].AnimationSpeed = 2f;
					this.Gophers[12].AnimationCurve = new Curve2D();
					this.Gophers[12].AnimationCurve.AddKey(0f, new Vector2(824f,  307f));
					this.Gophers[12].AnimationCurve.AddKey(0.2f, new Vector2(824f,  317f));
					this.Gophers[12].AnimationCurve.AddKey(1f, new Vector2(824f, -500f));
					this.Gophers[12].AnimationCurve.ComputeTangents(CurveTangent.Smooth);
				#endregion
			}
				
		#endregion

		#region RabidGophersLogic Implementation
			/// <summary>
			/// Activates the GopherSnipe minigame.
			/// </summary>
			public override void Activate()
			{
				// Preload resources
				this.GopherPopup.LoadResources(ParentModule.Content);

				// Image pushed as an overlay near the end of Activate.
				SceneInstructions   = ParentModule.Content.Load<Texture2D>(ResourcePool.Game,"Textures\\Interface\\Instructions\\gopher_snipe");

				// Preload Level(s)
				BackgroundMission = ParentModule.Content.Load<Mission>(ResourcePool.Game,"Levels\\GopherSnipe");
				// The loaded mission supplies the level layout and resources that Draw uses for
				// the background.
				BackgroundMission.Load(ParentModule);

				// File order is reversed here: layer 1, drawn furthest back, is garden_5, and
				// layer 5, drawn in front, is garden_1.
				this.GardenLayer1Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.Game,"Textures\\Levels\\GopherSnipe\\garden_5");
				this.GardenLayer2Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.Game,"Textures\\Levels\\GopherSnipe\\garden_4");
				this.GardenLayer3Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.Game,"Textures\\Levels\\GopherSnipe\\garden_3");
				this.GardenLayer4Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.Game,"Textures\\Levels\\GopherSnipe\\garden_2");
				this.GardenLayer5Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.Game,"Textures\\Levels\\GopherSnipe\\garden_1");

				// Preload Interface
				this.Reticle.SetTexture(ParentModule.Content.Load<Texture2D>(ResourcePool.Game,"Textures\\Entities\\crosshair"));

				// Preload Entities/Actors
				this.GopherSheet        = ParentModule.Content.Load<DynamicSpriteSheet>(ResourcePool.Game,"Textures\\Entities\\RabidGopher\\GopherSheet");
				// Half the width and height of sheet frame 0. Every gopher is drawn centred on its
				// Position with this single origin.
				this.GopherOrigin       = new Vector2(GopherSheet.SourceRectangle(0).Width * 0.5f, GopherSheet.SourceRectangle(0).Height * 0.5f);

				// Preload Sounds & Music
				this.GopherPopupSound   = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game,"Sounds\\Effects\\gopher_popup");
				this.GopherJumpSound    = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game,"Sounds\\Effects\\gopher_jump");
				this.SniperSound        = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game,"Sounds\\Effects\\sniperrifle");
				this.SniperNoGoreSound  = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game,"Sounds\\Effects\\sniperrifle_nogore");

				// Preload specific resources ahead of time to avoid load delays
				ParentModule.EntityFactory.PreloadEntity("ParticleEmitter");
				// Each effect instance is disposed as soon as it is returned. Only the loading
				// side effect of the request is kept.
				ParentModule.EffectManager.ParticleManager.RequestEffect("Particles\\gopher_popup").Dispose();
				ParentModule.EffectManager.ParticleManager.RequestEffect("Particles\\gopher_sniped").Dispose();
				ParentModule.EffectManager.ParticleManager.RequestEffect("Particles\\gopher_shoot_nogore").Dispose();
				ParentModule.EffectManager.ParticleManager.RequestEffect("Particles\\sniper_dirt").Dispose();

				// Initialize the Gophers
				foreach (var gopher in this.Gophers)
				{
					// Each Activate gives every gopher a new animator on the freshly loaded sheet,
					// parked on the idle frame. This happens before Reset, which resets the
					// gophers.
					gopher.Animator = new DynamicSpriteSheetAnimator(this.GopherSheet);
					gopher.Animator.GoToFrame("rabid_gopher");
				}

				ParentModule.ImageOverlayManager.PushOverlay(this.SceneInstructions, true);		

				// Reset everything to 0
				this.Reset(false);

				// Set last, so Update and Draw ignore the game until every load above has
				// finished.
				this.IsActive = true;
			}

			/// <summary>
			/// De activates the GopherSnipe minigame.
			/// </summary>
			public override void DeActivate()
			{
				this.IsActive = false;

				// Game resources are cleared, so Activate must load everything again before
				// another round.
				ParentModule.ClearGameResources();
			}

			/// <summary>
			/// Starts a round: base spawn and pop delays, no shot cooldown, a zeroed clock, the
			/// reticle reset for the current sensitivity, and the popup and every gopher reset.
			/// </summary>
			public override void Reset(bool executeEffects)
			{
				this.IsJumping = false;
			
				this.SpawnDelay = C_BASE_SPAWN_DELAY;
				this.SpawnTimer = C_BASE_SPAWN_DELAY;
				this.PopDelay = C_BASE_POP_DELAY;
				this.ShootDelay = 0f;

				this.Duration = 0f;
				// Pushes the zeroed duration to the on-screen timer at once, so it does not keep
				// showing the previous round's value.
				ParentModule.Timer.Update(0f);

				this.Reticle.Reset(ParentModule.Sensitivity);
				// Moves the scope shader to the reticle's reset position before the first Update.
				this.ScopeShader.SetPosition(this.Reticle.Position);

				this.GopherPopup.Reset();

				foreach (var gopher in this.Gophers)
					gopher.Reset();
			}

			public override void Update(float elapsed)
			{
				// Nothing runs while inactive or paused. The popup always updates, but everything
				// else below waits while the time dialog is open. Entities update last in every
				// unpaused active frame.
				if(IsActive && !ParentModule.IsGamePaused)
				{
					this.GopherPopup.Update(elapsed);

					if(!ParentModule.TimeDialog.IsActive)
					{
						if (!IsJumping)
						{
							// Duration grows only until a gopher jumps. This is the value later
							// handed to the time dialog.
							this.Duration += elapsed;
							ParentModule.Timer.Update(this.Duration);

							#region Reticle Logic
								// Move reticle
								if (GameModule.MasterPlayerInput.StickLeft.StickOrientation != Vector2.Zero)
								{
									// Both sticks feed the same reticle, so using both adds their
									// pushes. Y is negated to turn stick-up into screen-up, since
									// screen Y grows downward.
									this.Reticle.Accelerate(GameModule.MasterPlayerInput.StickLeft.StickOrientation.X * elapsed,
															   -GameModule.MasterPlayerInput.StickLeft.StickOrientation.Y * elapsed);
								}

								if (GameModule.MasterPlayerInput.StickRight.StickOrientation != Vector2.Zero)
								{
									this.Reticle.Accelerate(GameModule.MasterPlayerInput.StickRight.StickOrientation.X * elapsed,
															   -GameModule.MasterPlayerInput.StickRight.StickOrientation.Y * elapsed);
								}
								this.Reticle.Update(elapsed);
								this.ScopeShader.SetPosition(this.Reticle.Position);
							#endregion

							#region Shoot Sniper
								// During cooldown, fire input is not read, so a press made then is
								// lost. The frame that takes the delay to zero or below still
								// cannot fire, and input is checked from the next frame on.
								if (this.ShootDelay > 0)
								{
									this.ShootDelay -= elapsed;
								}
								else if (GameModule.MasterPlayerInput.Triggers.Right.IsNewlyPressed ||
										 GameModule.MasterPlayerInput.Triggers.Left.IsNewlyPressed ||
										 GameModule.MasterPlayerInput.ButtonA.IsNewlyPressed)
								{
									this.ShootDelay = C_SHOOT_DELAY;

									var Hit = false;
									// One shot can kill several overlapping gophers, and each one
									// killed plays its own sound and effect.
									foreach (var gopher in this.Gophers)
									{
										// Not even active/on screen = skip
										if (!gopher.IsActive || gopher.IsDead)
											continue;

										// Zero means the reticle missed this gopher. Any other
										// result is passed unchanged to Kill.
										var collisionResult = gopher.CheckCollision(this.Reticle.Position);

										if (collisionResult != 0)
										{
											Hit = true;

											// Clearing the pause lets the per-gopher loop below
											// keep updating this gopher through its death.
											gopher.IsPaused = false;
											gopher.Kill(collisionResult);

											if (PrireBex.Settings.Game.EnableGore)
											{
												// Play sound
												this.SniperSound.Play();

												// Blood, baby!!
												var particle = ParentModule.EffectManager.ParticleManager.CreateParticleEmitter("Particles\\gopher_sniped",
																											this.Reticle.Position, false);

												particle.LockRotationToEmitter = true;
												// A random rotation between -0.5 and 0.5 varies each
												// spray. The emitter keeps that rotation.
												particle.SetRotation(DreamRandom.Float(-0.5f, 0.5f));
											}
											else
											{
												// Play sound
												this.SniperNoGoreSound.Play();

												// Ploof, boy
												ParentModule.EffectManager.ParticleManager.CreateParticleEmitter("Particles\\gopher_shoot_nogore",
																											gopher.AnimationCurve.Evaluate(0f), false);
											}
										}
									}

									// Only play no-gore sound if you hit no gophers to avoid sound overlap
									if (!Hit)
									{
										// On a miss, the no-gore rifle sound plays exactly once
										// for the shot.
										this.SniperNoGoreSound.Play();

										// Miss stuff in the dirt :/								
										if (this.Reticle.Position.Y > 292)
											ParentModule.EffectManager.ParticleManager.CreateParticleEmitter("Particles\\sniper_dirt",
																									this.Reticle.Position, false);
									}
								}
							#endregion
						}

						// Gopher logic
						foreach (var gopher in this.Gophers)
						{
							// Afraid the game might crash or send an exception with the ton of frame locking.... so let's just bullet-proof update it
							if (gopher.IsPaused)
								continue;

							// DEAD GOPHER UPDATE
							if (gopher.IsDead)
							{
								// Dead gophers wait until their animation stops. After that, a
								// Timer of 1 or more counts down in real seconds and snaps to 0 as
								// soon as it drops below 1, so a Timer of 1.5 holds for 0.5 s.
								if (gopher.Animator.IsStopped)
								{
									// Paused phase, time has not elapsed past the limit
									if (gopher.Timer >= 1f)
									{
										gopher.Timer -= elapsed;

										if (gopher.Timer < 1f)
										{
											gopher.Timer = 0f;
										}
									}
									// Hide phase, animate the gopher into the hole
									else
									{
										// Go until fully hidden, then reset
										gopher.Timer += (elapsed * 4f);

										if (gopher.Timer >= 1f)
										{
											gopher.Reset();
										}
										else
										{
											gopher.Position = gopher.AnimationCurve.Evaluate(0f);
											gopher.Position.Y += Gopher.C_POP_Y_OFFSET * gopher.Timer;
										}
									}
								}
							}
							// JUMPING GOPHER UPDATE
							else if (gopher.IsJumping)
							{
								// With AnimationSpeed 2, crossing the curve's 0 to 1 range takes
								// 0.5 s.
								gopher.Timer += (elapsed * gopher.AnimationSpeed);
								gopher.Position = gopher.AnimationCurve.Evaluate(gopher.Timer);

								// Reset him back into the hole when he's finished jumping across the screen
								if(gopher.Timer >= 1f)
								{
									gopher.Reset();

									// Show this notification if he's the last gopher to leave the screen
									bool isLast = true;
									// The popup is scheduled one second later only when no gopher
									// is still jumping. The logic's IsJumping stays set, so
									// shooting and spawning do not resume afterwards.
									foreach(var Gopher2 in this.Gophers)
									{
										if(Gopher2.IsJumping)
										{
											isLast = false;
											break;
										}
									}

									if(isLast)
									{
										// Alert the user
										ParentModule.TaskScheduler.ScheduleTask(1f, this.GopherPopup.Show, false);
									}
								}
							}
							// Active gopher
							else if (gopher.IsActive)
							{
								// ACTIVE POP
								if (gopher.IsPopping)
								{
									// Factor the input delay time into the active pop to make the sliding look better
									gopher.Timer -= (elapsed * 4f);

									// Timer starts at 1 from the spawn and falls 4 per second, so
									// the rise takes 0.25 s. At 0 the gopher is on its hole, takes
									// the current PopDelay as idle time, and plays its popup frame
									// range.
									if (gopher.Timer <= 0f)
									{
										gopher.Position = gopher.AnimationCurve.Evaluate(0f);
										gopher.Timer = this.PopDelay;
										gopher.IsPopping = false;
										gopher.Animator.Play("rabid_gopher_popup_01", "rabid_gopher_popup_05", false);
									}
                                    else
                                    {
                                        gopher.Position = gopher.AnimationCurve.Evaluate(0f);
                                        // This is the same offset as the dead gopher's hide phase,
                                        // but with Timer falling instead of rising, so the gopher
                                        // moves from C_POP_Y_OFFSET away to the hole.
                                        gopher.Position.Y += Gopher.C_POP_Y_OFFSET * gopher.Timer;
                                    }
								}
								// IDLE
								else if (!IsJumping)
								{
									// Idle countdowns stop once any gopher jumps, so idle gophers
									// stay put for the rest of the round.
									gopher.Timer -= elapsed;

									// Pop timer expired
									if (gopher.Timer <= 0f)
									{
										gopher.Jump();

										// Play sound
										this.GopherJumpSound.Play();
										// Set inside the loop, so at most one gopher can start a
										// jump per frame. Gophers later in the array skip their
										// idle countdown in this same pass.
										this.IsJumping = true;
									}
								}
							}

							// Every unpaused gopher's animator advances, including inactive ones.
							gopher.Animator.Update(elapsed);
						}

						// Gradually reduce the spawn/pop delays
						var acceleration = this.SpawnDelay * elapsed * C_DELAY_ACCELERATION;
						// The step is proportional to SpawnDelay, and PopDelay uses the same step.
						// At SpawnDelay 4 and 60 fps, each delay drops about 0.0017 s per frame,
						// while at the 0.75 floor the step is about 0.0003 s. This decay continues
						// even while a gopher jumps.
						this.PopDelay = Math.Max((this.PopDelay + acceleration), C_MIN_POP_DELAY);
						this.SpawnDelay = Math.Max((this.SpawnDelay + acceleration), C_MIN_SPAWN_DELAY);

						// Time how fast we're spawning new gophers
						this.SpawnTimer -= elapsed;
						// SpawnTimer keeps counting below zero while a gopher jumps, but no spawn
						// happens until Reset clears IsJumping.
						if (this.SpawnTimer <= 0 && !this.IsJumping)
						{
							// Reset gopher spawn delay
							this.SpawnTimer =  this.SpawnDelay;

							// Attempt to spawn in any unused - up to 25 times to prevent possible looping
							for(var i = 0; i < 25; ++i)
							{
								// Picks a random hole up to 25 times and takes the first inactive
								// one found. If every pick lands on an active gopher, this spawn
								// is skipped until SpawnDelay passes again.
								int index = DreamRandom.Integer(0, this.Gophers.Length);

								if (!this.Gophers[index].IsActive)
								{
									this.Gophers[index].IsActive = true;		// Toggle it as an active gopher
									this.Gophers[index].IsPopping = true;		// Pop him out
									this.Gophers[index].Timer = 1f;			// Give him a short delay before sliding to pop out

                                    // Stick on the ground
                                    var Position = this.Gophers[index].AnimationCurve.Evaluate(0f);
                                    // Puts the popup particles 10 pixels below the hole position.
                                    Position.Y += 10f;

									// Play sound
									this.GopherPopupSound.Play();

									// Particle effect
									ParentModule.EffectManager.ParticleManager.CreateParticleEmitter("Particles\\gopher_popup",
																								Position, false);

									break;
								}
							}
						}
					}

					// Update all scene entities
					ParentModule.EntityManager.Update(elapsed);
				}
			}

			/// <summary>
			/// Draws in two batches. The scene is drawn first, followed by the scope post-process
			/// call. The reticle, popup and timer are drawn after that call, on top of the
			/// processed scene.
			/// </summary>
			public override void Draw()
			{
				if(IsActive)
				{
					ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
					{
						this.BackgroundMission.Level.Layout.DrawBackground(ParentModule.SpriteBatch, this.BackgroundMission.Level.Resources, this.Clip, true, true);
						// Each garden layer after this one is drawn over the row of gophers just
						// before it, so its ground covers the lower part of that row.
						ParentModule.SpriteBatch.Draw(this.GardenLayer1Texture, new Vector2(0f, 51f), Color.White);

						DrawGopher(8);
						DrawGopher(9);
						DrawGopher(10);
						DrawGopher(11);
						DrawGopher(12);

						ParentModule.SpriteBatch.Draw(this.GardenLayer2Texture, new Vector2(0f, 294f), Color.White);

						DrawGopher(6);
						DrawGopher(7);

						ParentModule.SpriteBatch.Draw(this.GardenLayer3Texture, new Vector2(0f, 384f), Color.White);

						DrawGopher(3);
						DrawGopher(4);
						DrawGopher(5);

						ParentModule.SpriteBatch.Draw(this.GardenLayer4Texture, new Vector2(0f, 442f), Color.White);

						DrawGopher(0);
						DrawGopher(1);
						DrawGopher(2);

						ParentModule.SpriteBatch.Draw(this.GardenLayer5Texture, new Vector2(0f, 547f), Color.White);
						// Particle effects are drawn after the front garden layer, so they appear
						// over every gopher row.
						ParentModule.EffectManager.Draw();
					}
					ParentModule.SpriteBatch.End();
	
					// Shader effect
					ParentModule.EffectManager.ExecutePostProcessEffect(this.ScopeShader, Matrix.Identity);

					ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
					{
						this.Reticle.Draw(ParentModule.SpriteBatch);
						this.GopherPopup.Draw(ParentModule.SpriteBatch);

						ParentModule.Timer.Draw(ParentModule.SpriteBatch);
					}
					ParentModule.SpriteBatch.End();
				}
			}
		#endregion

		#region Internal Functions
			/// <summary>
			/// Inactive gophers are not drawn. Active ones use their animator's current frame, the
			/// shared centred origin and their own Scale.
			/// </summary>
			private void DrawGopher(int index)
			{
				if (this.Gophers[index].IsActive)
				{
					var animator = this.Gophers[index].Animator;

					ParentModule.SpriteBatch.Draw(animator.Texture, this.Gophers[index].Position, animator.FrameRectangle, Color.White, 0f, this.GopherOrigin, this.Gophers[index].Scale, SpriteEffects.None, 1f);
				}
			}
		#endregion
	}
}
