/*
 * A whack-a-mole minigame: six gophers, each tied to a controller button (A, B, X, Y and the two
 * triggers), rise from their holes at a rate that speeds up over time, and pressing the matching
 * button shoots a risen one. Pressing a button whose gopher is not up counts a miss, and three
 * misses jam the gun so later presses are ignored. Activate loads resources and builds the
 * hamster, shotgun and miss icons, then calls Reset. Update runs each frame: it reads input, steps
 * each gopher through rising, waiting, jumping and dying, shortens the delays and spawns new
 * gophers, while Draw layers hills and gophers from back to front. When a waiting gopher's
 * countdown runs out it jumps at the hanging hamster, the shared IsJumping flag freezes the clock
 * and spawning, and EndGame shows the survived Duration in the time dialog.
 */
using System;
using System.Collections.Generic;

using PrireBex;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


using PrireBex.Game;
using PrireBex.Game.Entities.Objects.Emitters;
using PrireBex.Game.Level;
using PrireBex.Animation;
using PrireBex.Drawing;
using PrireBex.Drawing.Sprites;

namespace RabidGophers.Game.Logic.GopherWack
{
	class Logic : RabidGophersLogic
	{
		#region Constants
		/// <summary>
		/// Seconds between spawn attempts at the start; the per-frame shrink in Update never takes
		/// it below C_MIN_SPAWN_DELAY.
		/// </summary>
		private const float C_BASE_SPAWN_DELAY = 2.0f;
		private const float C_MIN_SPAWN_DELAY = 0.35f;

		/// <summary>
		/// Seconds a risen gopher waits before it jumps; after Reset, Update recomputes PopDelay
		/// from SpawnDelay each frame, floored at C_MIN_POP_DELAY.
		/// </summary>
		private const float C_BASE_POP_DELAY = 2.0f;
		private const float C_MIN_POP_DELAY = 0.5f;

		/// <summary>
		/// Fraction of SpawnDelay removed per second of play, so both delays decay by about 2.5%
		/// per second until they reach their floors.
		/// </summary>
		private const float C_DELAY_ACCELERATION = -0.025f;

		/// <summary>
		/// Wrong presses allowed before the gun jams; also the number of miss icons built and
		/// drawn.
		/// </summary>
		private const int C_MAX_MISSES = 3;

		/// <summary>
		/// Point every gopher's jump curve passes through at t = 0.5, where the hamster hangs.
		/// </summary>
		private static Vector2 C_HAMSTER_POSITION = new Vector2(640.0f, 150.0f);
		#endregion

		#region Private data
		private int MissCount;
		#endregion

		#region Resources
			#region Fonts
			private SpriteFont ScreenMessageText;
			#endregion

			#region Textures
			private Mission BackgroundMission;
			private Texture2D SceneInstructions;

			private Texture2D HillLayer1;
			private Texture2D HillLayer2;
			private Texture2D HillLayer3;
			private Texture2D HillLayer4;

			private DynamicSpriteSheet GopherSheet;
			/// <summary>
			/// Centre of sprite frame 0, set in Activate and used as the draw origin for every
			/// gopher frame.
			/// </summary>
			private Vector2 GopherOrigin;
			#endregion

			#region Sounds
			private SoundEffect GopherBiteSound;
			private SoundEffect GopherPopupSound;
			private SoundEffect GopherJumpSound;
			private SoundEffect ShotgunSound;
			private SoundEffect ShotgunGoreSound;
			private SoundEffect ShotgunDryFire;
			#endregion
		#endregion

		#region Entities
		private HangingHamster Hamster;
		private Shotgun Shotgun;

		/// <summary>
		/// Gopher chosen by the most recent spawn; the next spawn skips it so the same hole is not
		/// used twice in a row.
		/// </summary>
		private Gopher LastButton;

		private Gopher ButtonA;
		private Gopher ButtonB;
		private Gopher ButtonX;
		private Gopher ButtonY;
		private Gopher ButtonL;
		private Gopher ButtonR;

		/// <summary>
		/// Holds the six gophers in the order A, B, X, Y, L, R; the spawn code picks from it by
		/// index.
		/// </summary>
		private List<Gopher> Gophers = new List<Gopher>();
		private List<MissIcon> MissIcons = new List<MissIcon>();
		#endregion

		#region Gameplay values
		private float SpawnDelay = C_BASE_SPAWN_DELAY;
		/// <summary>
		/// Countdown to the next spawn attempt, reloaded from SpawnDelay each time it reaches zero.
		/// </summary>
		private float SpawnTimer = C_BASE_SPAWN_DELAY;

		private float PopDelay = C_BASE_POP_DELAY;
		#endregion

		#region Misc
		public bool IsActive { get; protected set; }

		/// <summary>
		/// Set once any gopher starts its jump and cleared only by Reset; while set, the clock,
		/// spawning and other gophers' wait countdowns stop.
		/// </summary>
		private bool IsJumping = false;
		/// <summary>
		/// Set when MissCount reaches C_MAX_MISSES; blocks all button checks until Reset.
		/// </summary>
		private bool IsGunJammed = false;

		/// <summary>
		/// Full 1280x720 screen area passed to the background draw.
		/// </summary>
		private RectangleF Clip = new RectangleF(0.0f, 0.0f, 1280.0f, 720.0f);
		#endregion

		#region Constructors
		/// <summary>
		/// Each gopher gets a three-key curve: its hole at t = 0, the hamster at t = 0.5, and a
		/// landing point at t = 1. A and Y land back in their own holes, L and X leave off the
		/// right edge (x = 1370), and R and B off the left (x = -90). Evaluate(0) is reused
		/// elsewhere as the hole position.
		/// </summary>
		public Logic(RabidGophersModule module) : base(module)
		{
			ButtonA = new Gopher();
			ButtonA.Position = new Vector2(640, 570);
			ButtonA.AnimationCurve = new Curve2D();
			ButtonA.AnimationCurve.AddKey(0.0f, ButtonA.Position);
			ButtonA.AnimationCurve.AddKey(0.5f, C_HAMSTER_POSITION);
			ButtonA.AnimationCurve.AddKey(1.0f, ButtonA.Position);
			ButtonA.AnimationCurve.ComputeTangents(CurveTangent.Smooth);

			ButtonL = new Gopher();
			ButtonL.Position = new Vector2(250, 570);
			ButtonL.AnimationCurve = new Curve2D();
			ButtonL.AnimationCurve.AddKey(0.0f, ButtonL.Position);
			ButtonL.AnimationCurve.AddKey(0.5f, C_HAMSTER_POSITION);
			ButtonL.AnimationCurve.AddKey(1.0f, new Vector2(1370, 600));
			ButtonL.AnimationCurve.ComputeTangents(CurveTangent.Smooth);

			ButtonR = new Gopher();
			ButtonR.Position = new Vector2(1030, 570);
			ButtonR.AnimationCurve = new Curve2D();
			ButtonR.AnimationCurve.AddKey(0.0f, ButtonR.Position);
			ButtonR.AnimationCurve.AddKey(0.5f, C_HAMSTER_POSITION);
			ButtonR.AnimationCurve.AddKey(1.0f, new Vector2(-90, 600));
			ButtonR.AnimationCurve.ComputeTangents(CurveTangent.Smooth);

			ButtonB = new Gopher();
			ButtonB.Position = new Vector2(900, 500);
			ButtonB.AnimationCurve = new Curve2D();
			ButtonB.AnimationCurve.AddKey(0.0f, ButtonB.Position);
			ButtonB.AnimationCurve.AddKey(0.5f, C_HAMSTER_POSITION);
			ButtonB.AnimationCurve.AddKey(1.0f, new Vector2(-90, 600));
			ButtonB.AnimationCurve.ComputeTangents(CurveTangent.Smooth);

			ButtonX = new Gopher();
			ButtonX.Position = new Vector2(400, 500);
			ButtonX.AnimationCurve = new Curve2D();
			ButtonX.AnimationCurve.AddKey(0.0f, ButtonX.Position);
			ButtonX.AnimationCurve.AddKey(0.5f, C_HAMSTER_POSITION);
			ButtonX.AnimationCurve.AddKey(1.0f, new Vector2(1370, 600));
			ButtonX.AnimationCurve.ComputeTangents(CurveTangent.Smooth);

			ButtonY = new Gopher();
			ButtonY.Position = new Vector2(635, 450);
			ButtonY.AnimationCurve = new Curve2D();
			ButtonY.AnimationCurve.AddKey(0.0f, ButtonY.Position);
			ButtonY.AnimationCurve.AddKey(0.5f, C_HAMSTER_POSITION);
			ButtonY.AnimationCurve.AddKey(1.0f, ButtonY.Position);
			ButtonY.AnimationCurve.ComputeTangents(CurveTangent.Smooth);

			Gophers.Add(ButtonA);
			Gophers.Add(ButtonB);
			Gophers.Add(ButtonX);
			Gophers.Add(ButtonY);
			Gophers.Add(ButtonL);
			Gophers.Add(ButtonR);
		}
		#endregion

		#region Logic methods
		public override void Activate()
		{
			// Activate must run before Reset, Update or Draw, since they use the hamster, sheet,
			// sounds and icons created here.
			SceneInstructions = ParentModule.Content.Load<Texture2D>(ResourcePool.InternalSave, @"Textures\Interface\Instructions\gopher_wack");

			ScreenMessageText = ParentModule.Content.Load<SpriteFont>(ResourcePool.InternalSave, @"Fonts\Pericles_72");
			BackgroundMission = ParentModule.Content.Load<Mission>(ResourcePool.InternalSave, @"Levels\GopherShoot");
			BackgroundMission.Load(ParentModule);

			HillLayer1 = ParentModule.Content.Load<Texture2D>(ResourcePool.InternalSave, @"Textures\Levels\GopherWack\hill_1");
			HillLayer2 = ParentModule.Content.Load<Texture2D>(ResourcePool.InternalSave, @"Textures\Levels\GopherWack\hill_2");
			HillLayer3 = ParentModule.Content.Load<Texture2D>(ResourcePool.InternalSave, @"Textures\Levels\GopherWack\hill_3");
			HillLayer4 = ParentModule.Content.Load<Texture2D>(ResourcePool.InternalSave, @"Textures\Levels\GopherWack\hill_4");

			GopherBiteSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.InternalSave, @"Sounds\Effects\gopher_bite");
			GopherPopupSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.InternalSave, @"Sounds\Effects\gopher_popup");
			GopherJumpSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.InternalSave, @"Sounds\Effects\gopher_jump");
			ShotgunSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.InternalSave, @"Sounds\Effects\shotgun_nogore");
			ShotgunGoreSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.InternalSave, @"Sounds\Effects\shotgun");
			ShotgunDryFire = ParentModule.Content.Load<SoundEffect>(ResourcePool.InternalSave, @"Sounds\Effects\shotgun_dryfire");

			GopherSheet = ParentModule.Content.Load<DynamicSpriteSheet>(ResourcePool.InternalSave, @"Textures\Entities\RabidGopher\GopherSheet");
			ParentModule.EntityFactory.PreloadEntity("ParticleEmitter");

			// Each particle effect is requested and its handle disposed at once; gameplay later
			// creates emitters under these same names.
			ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\gopher_popup").Dispose();
			ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\gopher_shoot").Dispose();
			ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\gopher_shoot_nogore").Dispose();
			ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\hanginghamster_death").Dispose();
			
			GopherOrigin = new Vector2(GopherSheet.SourceRectangle(0).Width * 0.5f, GopherSheet.SourceRectangle(0).Height * 0.5f);

			foreach (Gopher entity in Gophers)
			{
				entity.Animator = new DynamicSpriteSheetAnimator(GopherSheet);
				entity.Animator.GoToFrame("rabid_gopher");
			}

			// Cleared first so a second activation still leaves exactly C_MAX_MISSES icons, the
			// count Draw indexes.
			MissIcons.Clear();
			for (int idx = 0; idx < C_MAX_MISSES; idx++)
			{
				MissIcons.Add(new MissIcon(ParentModule));
			}
			Hamster = new HangingHamster(ParentModule);
			Shotgun = new Shotgun(ParentModule);

			ParentModule.ImageOverlayManager.PushOverlay(SceneInstructions, true);
			// Reset has to follow the creation of Hamster, because it calls Hamster.Reset.
			Reset(false);
			IsActive = true;
		}

		public override void DeActivate()
		{
			IsActive = false;

			ParentModule.ClearGameResources();
		}

		/// <summary>
		/// Restores the starting delays, clock, miss count and flags, and resets every gopher and
		/// icon; the timer display is fed 0 so it shows zero again.
		/// </summary>
		public override void Reset(bool executeEffects)
		{
			SpawnDelay = C_BASE_SPAWN_DELAY;
			SpawnTimer = C_BASE_SPAWN_DELAY;
			PopDelay = C_BASE_POP_DELAY;
			Duration = 0.0f;
			ParentModule.Timer.Update(0.0f);
			MissCount = 0;
			IsJumping = false;
			IsGunJammed = false;
			Hamster.Reset();

			foreach (Gopher entity in Gophers)
			{
				entity.Reset();
			}

			foreach (MissIcon icon in MissIcons)
			{
				icon.Reset();
			}
		}

		/// <summary>
		/// Nothing advances while paused or inactive, and once the time dialog is up only icons,
		/// gun and entities keep animating.
		/// </summary>
		public override void Update(float elapsed)
		{
			if (IsActive && !ParentModule.IsGamePaused)
			{
				//Begin by updating the ammo icons
				foreach (MissIcon icon in MissIcons)
				{
					icon.Update(elapsed);
				}

				//Update the gun state
				Shotgun.Update(elapsed);

				//Update all entities
				ParentModule.EntityManager.Update(elapsed);

				//Once the time dialog is shown, we must cease all action
				if (!ParentModule.TimeDialog.IsActive)
				{
					// The survival clock stops the moment a gopher jumps, so Duration is the time
					// held out before the first jump.
					if (!IsJumping)
					{
						Duration += elapsed;
						ParentModule.Timer.Update(Duration);
					}

					Hamster.Update(elapsed);

					//Check for button presses
					if (!IsGunJammed)
					{
						// Each newly pressed button is judged on its own, so two wrong buttons in
						// one frame count two misses. A press on an active gopher that is already
						// jumping or dead goes to OnCorrectButton, which does nothing for it, so
						// no miss is counted.
						if (GameModule.MasterPlayerInput.ButtonA.IsNewlyPressed)
						{
							if (ButtonA.IsActive) OnCorrectButton(ButtonA);
							else OnWrongButton();
						}

						if (GameModule.MasterPlayerInput.ButtonB.IsNewlyPressed)
						{
							if (ButtonB.IsActive) OnCorrectButton(ButtonB);
							else OnWrongButton();
						}

						if (GameModule.MasterPlayerInput.ButtonX.IsNewlyPressed)
						{
							if (ButtonX.IsActive) OnCorrectButton(ButtonX);
							else OnWrongButton();
						}

						if (GameModule.MasterPlayerInput.ButtonY.IsNewlyPressed)
						{
							if (ButtonY.IsActive) OnCorrectButton(ButtonY);
							else OnWrongButton();
						}

						if (GameModule.MasterPlayerInput.Triggers.Left.IsNewlyPressed)
						{
							if (ButtonL.IsActive) OnCorrectButton(ButtonL);
							else OnWrongButton();
						}

						if (GameModule.MasterPlayerInput.Triggers.Right.IsNewlyPressed)
						{
							if (ButtonR.IsActive) OnCorrectButton(ButtonR);
							else OnWrongButton();
						}
					}

					//Update all gophers
					foreach (Gopher gopher in Gophers)
					{
						// A gopher paused during the shotgun delay skips every step below,
						// including its animation.
						if (!gopher.IsPaused)
						{
							if (gopher.IsDead)
							{
								// After the death animation stops, Timer climbs at 4x speed, so
								// the gopher sinks below its hole by C_POP_Y_OFFSET times Timer
								// and is reset about 0.25 s later.
								if (gopher.Animator.IsStopped)
								{
									gopher.Timer += (elapsed * 4.0f);

									//Check for gopher reset
									if (gopher.Timer >= 1.0f) gopher.Reset();
									else
									{
										gopher.Position = gopher.AnimationCurve.Evaluate(0.0f);
										gopher.Position.Y += Gopher.C_POP_Y_OFFSET * gopher.Timer;
									}
								}
							}
							else if (gopher.IsJumping)
							{
								// Timer is the curve parameter here: 0 is the hole, 0.5 the
								// hamster, 1 the landing point.
								gopher.Timer += (elapsed * gopher.AnimationSpeed);
								gopher.Position = gopher.AnimationCurve.Evaluate(gopher.Timer);

								if (PrireBex.Settings.Game.EnableGore)
								{
									//Check if the gopher should bite the hamster
									if (gopher.IsMouthOpen && gopher.Timer >= 0.5f)
									{
										gopher.Bite();
										GopherBiteSound.Play();
										Hamster.Kill();

										ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\hanginghamster_death", new Vector2(640.0f, 75.0f), false);
									}
								}
								else
								{
									//We don't do the bite effect, but we should still end the game
									if (gopher.IsMouthOpen)
									{
										// With gore off there is no bite, so the game ends early
										// instead, at a curve time that depends on which hole the
										// gopher jumped from.
										if (gopher == ButtonL || gopher == ButtonR)
										{
											if (gopher.Timer >= 0.35) EndGame();
										}
										else if (gopher == ButtonX || gopher == ButtonB)
										{
											if (gopher.Timer >= 0.3) EndGame();
										}
										else if (gopher == ButtonA)
										{
											if (gopher.Timer >= 0.2f) EndGame();
										}
										else if (gopher == ButtonY)
										{
											if (gopher.Timer >= 0.15f) EndGame();
										}
									}									
								}

								// A finished jump resets the gopher and ends the game half a
								// second later; EndGame's dialog check keeps this from reopening a
								// dialog shown by the earlier checks.
								if (gopher.Timer >= 1.0f)
								{
									gopher.Reset();

									//End of game
									ParentModule.TaskScheduler.ScheduleTask(0.5f, () => EndGame(), false);
								}
							}
							else if (gopher.IsActive)
							{
								// Rising phase: Timer falls from 1 to 0 at 4x speed, about 0.25 s,
								// lifting the gopher from C_POP_Y_OFFSET below its hole up to the
								// hole.
								if (gopher.IsPopping)
								{
									gopher.Timer -= (elapsed * 4.0f);

									if (gopher.Timer <= 0.0f)
									{
										gopher.Position = gopher.AnimationCurve.Evaluate(0.0f);
										// Timer is reused as the wait countdown, loaded with the
										// current PopDelay as the popup animation starts.
										gopher.Timer = PopDelay;
										gopher.IsPopping = false;
										gopher.Animator.Play("rabid_gopher_popup_01", "rabid_gopher_popup_05", false);
									}
									else
									{
										gopher.Position = gopher.AnimationCurve.Evaluate(0.0f);
										gopher.Position.Y += Gopher.C_POP_Y_OFFSET * gopher.Timer;
									}
								}
								else if (!IsJumping)
								{
									// The wait only counts down while no gopher is jumping, so at
									// most one jump can begin.
									gopher.Timer -= elapsed;

									if (gopher.Timer <= 0.0f)
									{
										gopher.Jump();
										GopherJumpSound.Play();
										IsJumping = true;
									}
								}
							}

							gopher.Animator.Update(elapsed);
						}
					}

					//Update difficulty settings
					float acceleration = (SpawnDelay * elapsed * C_DELAY_ACCELERATION);
					// PopDelay is derived from SpawnDelay rather than from its own last value.
					// Example: SpawnDelay 2.0 and a 0.02 s frame give acceleration 2.0 * 0.02 *
					// -0.025 = -0.001, so both become 1.999; once SpawnDelay falls below 0.5,
					// PopDelay stays at 0.5.
					PopDelay = Math.Max(SpawnDelay + acceleration, C_MIN_POP_DELAY);
					SpawnDelay = Math.Max(SpawnDelay + acceleration, C_MIN_SPAWN_DELAY);

					//Check for new spawns
					SpawnTimer -= elapsed;
					// The timer is reloaded before any gopher is chosen, so if all 25 tries below
					// fail, the next attempt waits a full SpawnDelay.
					if (SpawnTimer <= 0.0f && !IsJumping)
					{
						SpawnTimer = SpawnDelay;

						//Pick a random not-(recently spawned) gopher, and make it pop from its hole
						//We'll try 25 times, then give up
						for (int idx = 0; idx < 25; idx++)
						{
							int id = DreamRandom.Integer(0, Gophers.Count);
							// Tries land on the gopher used last time or on one already up; after
							// 25 such tries, nothing spawns this round.
							if (Gophers[id] == LastButton) continue;
							else if (!Gophers[id].IsActive)
							{
								Gophers[id].IsActive = true;
								Gophers[id].IsPopping = true;
								// Timer = 1 starts the rising phase handled in the gopher loop
								// above.
								Gophers[id].Timer = 1.0f;
								LastButton = Gophers[id];

								Vector2 pos = Gophers[id].AnimationCurve.Evaluate(0.0f);
								// The popup particles appear 10 px below the hole.
								pos.Y += 10;

								GopherPopupSound.Play();
								ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\gopher_popup", pos, false);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fires the shotgun at the gopher's x along the bottom edge of the 720 px screen and
		/// pauses the gopher for 0.15 s, so Update skips it. The scheduled task then unpauses and
		/// kills it, playing the gore or no-gore shot and particles at its hole.
		/// </summary>
		private void OnCorrectButton(Gopher b)
		{
			if (!b.IsJumping && !b.IsDead)
			{
				Shotgun.Shoot(new Vector2(b.Position.X, 720));
				b.IsPaused = true;

				ParentModule.TaskScheduler.ScheduleTask(0.15f, () =>
				{
					b.IsPaused = false;
					b.Kill();

					if (PrireBex.Settings.Game.EnableGore)
					{
						ShotgunGoreSound.Play();
						ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\gopher_shoot", b.AnimationCurve.Evaluate(0.0f), false);
					}
					else
					{
						ShotgunSound.Play();
						ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\gopher_shoot_nogore", b.AnimationCurve.Evaluate(0.0f), false);
					}
				}, false);				
			}
		}

		/// <summary>
		/// Each miss plays a dry fire, and the third one jams the gun.
		/// </summary>
		private void OnWrongButton()
		{
			MissCount++;
			ShotgunDryFire.Play();
			if (MissCount >= C_MAX_MISSES) IsGunJammed = true;
		}

		/// <summary>
		/// Shows the dialog only if it is not already up, so several end-game triggers still show
		/// it once.
		/// </summary>
		private void EndGame()
		{
			if (!ParentModule.TimeDialog.IsActive) ParentModule.TimeDialog.Show(Duration, RabidGophersGameType.GopherWack);
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Drawing order sets depth: background, hamster, hill 4, Y, hill 3, B and X, hill 2, A, L
		/// and R, then hill 1, so each nearer hill hides the lower part of the gophers behind it.
		/// Begin with only a blend mode uses deferred sorting, so the layer depth of 1 passed below
		/// does not reorder anything. B and R are flipped because their curves leave to the left.
		/// </summary>
		public override void Draw()
		{
			if (IsActive)
			{
				ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

				//Background
				BackgroundMission.Level.Layout.DrawBackground(ParentModule.SpriteBatch, BackgroundMission.Level.Resources, Clip, true, true);

				//Draw the hamster
				Hamster.Draw();

				//Draw the first hill
				ParentModule.SpriteBatch.Draw(HillLayer4, new Vector2(424, 445), Color.White);

				//Draw the bottom buttons
				if (ButtonY.IsActive)
				{
					ParentModule.SpriteBatch.Draw(
						GopherSheet.Texture,
						ButtonY.Position,
						ButtonY.Animator.FrameRectangle,
						Color.White,
						0, GopherOrigin, 1, SpriteEffects.None, 1
						);
				}
				ParentModule.SpriteBatch.Draw(HillLayer3, new Vector2(158, 458), Color.White);

				//Draw further up buttons
				if (ButtonB.IsActive)
				{
					ParentModule.SpriteBatch.Draw(
						GopherSheet.Texture,
						ButtonB.Position,
						ButtonB.Animator.FrameRectangle,
						Color.White,
						0, GopherOrigin, 1, SpriteEffects.FlipHorizontally, 1
						);
				}

				if (ButtonX.IsActive)
				{
					ParentModule.SpriteBatch.Draw(
						GopherSheet.Texture,
						ButtonX.Position,
						ButtonX.Animator.FrameRectangle,
						Color.White,
						0, GopherOrigin, 1, SpriteEffects.None, 1
						);
				}

				//Draw second hill
				ParentModule.SpriteBatch.Draw(HillLayer2, new Vector2(0, 515), Color.White);

				//Draw further up buttons
				if (ButtonA.IsActive)
				{
					ParentModule.SpriteBatch.Draw(
						GopherSheet.Texture,
						ButtonA.Position,
						ButtonA.Animator.FrameRectangle,
						Color.White,
						0, GopherOrigin, 1, SpriteEffects.None, 1
						);
				}

				if (ButtonL.IsActive)
				{
					ParentModule.SpriteBatch.Draw(
						GopherSheet.Texture,
						ButtonL.Position,
						ButtonL.Animator.FrameRectangle,
						Color.White,
						0, GopherOrigin, 1, SpriteEffects.None, 1
						);
				}

				if (ButtonR.IsActive)
				{
					ParentModule.SpriteBatch.Draw(
						GopherSheet.Texture,
						ButtonR.Position,
						ButtonR.Animator.FrameRectangle,
						Color.White,
						0, GopherOrigin, 1, SpriteEffects.FlipHorizontally, 1
						);
				}
				//Draw third hill
				ParentModule.SpriteBatch.Draw(HillLayer1, new Vector2(0, 587), Color.White);

				//Draw effects
				ParentModule.EffectManager.Draw();

				//Draw the gun
				Shotgun.Draw();

				//Draw the ammo icons
				for (int idx = 0; idx < C_MAX_MISSES; idx++)
				{
					// Icons sit 50 px apart from x = 825; the first MissCount of them get true as
					// their second argument.
					MissIcons[idx].Draw(new Vector2(825.0f + 50.0f * idx, 82.0f), idx < MissCount);
				}

				ParentModule.Timer.Draw(ParentModule.SpriteBatch);

				//Check for overlay messages
				if (IsGunJammed)
				{
					// Drawn in black 3 px down and right, then in white on top, to give a drop
					// shadow.
					ParentModule.SpriteBatch.DrawString(ScreenMessageText, @"GUN JAMMED!", new Vector2(263, 303), Color.Black);
					ParentModule.SpriteBatch.DrawString(ScreenMessageText, @"GUN JAMMED!", new Vector2(260, 300), Color.White);
				}

				ParentModule.SpriteBatch.End();
			}
		}
		#endregion
	}
}
