/*
 * Runs a timed memory mini-game: after a pause, up to six gophers pop out of holes, each with a
 * bomb showing a button type from Button.GetRandomType, and the player must press those buttons in
 * order before the leap timer runs out. A fully correct sequence schedules staggered explosions
 * that kill the gophers, shortens later pauses, adds buttons and, once six are in play, shortens
 * the leap time. Running out of time makes every gopher jump, freezes Duration and, through
 * scheduled tasks, shows the gopher popup and then the time dialog. Activate loads resources and
 * calls Reset before setting IsActive, and Update and Draw do nothing until then. The shared Timer
 * field holds the pause while no sequence is active and the time left for input while one is.
 */
using System;
using PrireBex;
using PrireBex.Animation;
using PrireBex.Drawing.Sprites;
using PrireBex.Game;
using PrireBex.Game.Entities.Objects.Emitters;
using PrireBex.Game.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Logic.GopherBombs
{
    class Logic : RabidGophersLogic
    {

        #region [> PROPERTIES <]

        public bool IsActive { get; protected set; }
        /// <summary>
        /// True while any of the first CurrentButtonCount bombs or gophers is still active, which
        /// covers the popping, input and explosion phases; only when this is false does the pause
        /// timer run.
        /// </summary>
        private bool IsSequenceActive
        {
            get
            {
                for (int i = 0; i < CurrentButtonCount; i++)
                {
                    if (Bombs[i].IsActive || Gophers[i].IsActive)
                        return true;
                }

                return false;
            }
        }

        #endregion

        #region [> FIELDS <]

        /// <summary>
        /// Arm delay is the pause before the next sequence; each completed sequence cuts it by 0.1
        /// down to 0.25, so from 1.5 it reaches the floor on the 13th completion (1.5 − 1.3 = 0.2,
        /// clamped). The same 0.1 also spaces the scheduled explosions.
        /// </summary>
        private const float C_MIN_ARM_DELAY = 0.25f;
        private const float C_BASE_ARM_DELAY = 1.5f;
        private const float C_ARM_ACCELERATION = 0.1f;
        /// <summary>
        /// The button count starts at 3 and rises by one on every fifth completed sequence (the
        /// 5th, 10th and 15th) until it is 6, the length of the Bombs and Gophers arrays.
        /// </summary>
        private const int C_BASE_BUTTON_COUNT = 3;
        private const int C_END_BUTTON_COUNT = 6;
        private const int C_SEQ_PER_BUTTON = 5;
        /// <summary>
        /// Leap delay is the time allowed for input before the gophers jump; it only shrinks, by
        /// 0.25 per completion down to 2, once six buttons are in play, so from 4 it reaches 2
        /// after eight such completions (the 16th to the 23rd).
        /// </summary>
        private const float C_MIN_LEAP_DELAY = 2f;
        private const float C_BASE_LEAP_DELAY = 4f;
        private const float C_LEAP_ACCELERATION = 0.25f;
        /// <summary>
        /// Starts at the base arm delay, so the first sequence appears 1.5 seconds after Reset.
        /// </summary>
        private float Timer = C_BASE_ARM_DELAY;
        private float CurrentArmDelay = C_BASE_ARM_DELAY;
        private float CurrentLeapDelay = C_BASE_LEAP_DELAY;
        private int CurrentButtonCount = C_BASE_BUTTON_COUNT;
        private int CurrentSequenceCount = 0;
        /// <summary>
        /// Index of the next bomb the player must arm; bombs are activated from index 0 upward, so
        /// it walks them in order.
        /// </summary>
        private int InputIndex = 0;
        /// <summary>
        /// IsJumping stops input and the Duration clock once the leap timer runs out and is cleared
        /// only by Reset; IsExploding blocks input while the scheduled explosions play out.
        /// </summary>
        private bool IsJumping;
        private bool IsExploding;

        private Mission BackgroundMission;
        private GopherScreen GopherPopup = new GopherScreen();
        /// <summary>
        /// Six slots; a sequence uses only the first CurrentButtonCount, though Reset and the
        /// gopher update loop go over all of them.
        /// </summary>
        private Bomb[] Bombs = new Bomb[6];
        private Gopher[] Gophers = new Gopher[6];

        private Texture2D SceneInstructions;
        private Texture2D HillsLayer1Texture;
        private Texture2D HillsLayer2Texture;
        private Texture2D HillsLayer3Texture;

        private DynamicSpriteSheet GopherSheet;
        private Vector2 GopherOrigin;

        private SoundEffect GopherPopupSound;
        private SoundEffect GopherJumpSound;
        private SoundEffect BombActivateSound;
        private SoundEffect BombFailSound;
        private SoundEffect BombExplode1Sound;
        private SoundEffect BombExplode1NoGoreSound;
        private SoundEffect BombExplode2Sound;
        private SoundEffect BombExplode2NoGoreSound;
        private SoundEffect BombExplode3Sound;
        private SoundEffect BombExplode3NoGoreSound;

        /// <summary>
        /// Screen-sized rectangle handed to the background layout when drawing.
        /// </summary>
        private RectangleF Clip = new RectangleF(0, 0, 1280, 720);

        #endregion

        #region [> CONSTRUCTION <]

        public Logic(RabidGophersModule module)
            : base(module)
        {
            // When the gopher popup finishes, the time dialog is shown one second later with the
            // final Duration, unless it is already up.
            GopherPopup.OnGopherShowFinished = delegate()
            {
                // Display the time dialog
                ParentModule.TaskScheduler.ScheduleTask(1f, delegate()
                {
                    if (!ParentModule.TimeDialog.IsActive)
                        ParentModule.TimeDialog.Show(this.Duration, RabidGophersGameType.GopherBombs);
                });
            };

            Bombs[0] = new Bomb(new Vector2(173, 551), new Vector2(216, 528));
            Bombs[1] = new Bomb(new Vector2(375, 451), new Vector2(418, 434));
            Bombs[2] = new Bomb(new Vector2(576, 559), new Vector2(620, 544));
            Bombs[3] = new Bomb(new Vector2(747, 446), new Vector2(790, 427));
            Bombs[4] = new Bomb(new Vector2(867, 581), new Vector2(911, 566));
            Bombs[5] = new Bomb(new Vector2(1089, 496), new Vector2(1133, 480));

            // Each gopher's curve runs from 0 to 1: key 0 is its resting spot at the hole, 0.2
            // sits a few pixels lower (larger Y) and 1 is far above the screen top, so a jump dips
            // before it rises. Differing AnimationSpeed values make the gophers leave at different
            // rates; at 2.0 a timer starting from 0 crosses the curve in half a second.
            Gophers[0] = new Gopher();
            Gophers[0].Position = new Vector2(209, 502);
            Gophers[0].AnimationSpeed = 1.7f;
            Gophers[0].AnimationCurve = new PrireBex.Animation.Curve2D();
            Gophers[0].AnimationCurve.AddKey(0f, Gophers[0].Position);
            Gophers[0].AnimationCurve.AddKey(0.2f, new Vector2(209, 502 + 10));
            Gophers[0].AnimationCurve.AddKey(1f, new Vector2(209, -500));
            Gophers[0].AnimationCurve.ComputeTangents(Microsoft.Xna.Framework.CurveTangent.Smooth);

            Gophers[1] = new Gopher();
            Gophers[1].Position = new Vector2(393, 402);
            Gophers[1].AnimationSpeed = 2.1f;
            Gophers[1].AnimationCurve = new PrireBex.Animation.Curve2D();
            Gophers[1].AnimationCurve.AddKey(0f, Gophers[1].Position);
            Gophers[1].AnimationCurve.AddKey(0.2f, new Vector2(393, 402 + 2));
            Gophers[1].AnimationCurve.AddKey(1f, new Vector2(393, -700));
            Gophers[1].AnimationCurve.ComputeTangents(Microsoft.Xna.Framework.CurveTangent.Smooth);

            Gophers[2] = new Gopher();
            Gophers[2].Position = new Vector2(578, 511);
            Gophers[2].AnimationSpeed = 1.7f;
            Gophers[2].AnimationCurve = new PrireBex.Animation.Curve2D();
            Gophers[2].AnimationCurve.AddKey(0f, Gophers[2].Position);
            Gophers[2].AnimationCurve.AddKey(0.2f, new Vector2(578, 511 + 1));
            Gophers[2].AnimationCurve.AddKey(1f, new Vector2(578, -600));
            Gophers[2].AnimationCurve.ComputeTangents(Microsoft.Xna.Framework.CurveTangent.Smooth);

            Gophers[3] = new Gopher();
            Gophers[3].Position = new Vector2(773, 391);
            Gophers[3].AnimationSpeed = 2.0f;
            Gophers[3].AnimationCurve = new PrireBex.Animation.Curve2D();
            Gophers[3].AnimationCurve.AddKey(0f, Gophers[3].Position);
            Gophers[3].AnimationCurve.AddKey(0.2f, new Vector2(773, 391 + 10));
            Gophers[3].AnimationCurve.AddKey(1f, new Vector2(773, -800));
            Gophers[3].AnimationCurve.ComputeTangents(Microsoft.Xna.Framework.CurveTangent.Smooth);

            Gophers[4] = new Gopher();
            Gophers[4].Position = new Vector2(899, 519);
            Gophers[4].AnimationSpeed = 1.6f;
            Gophers[4].AnimationCurve = new PrireBex.Animation.Curve2D();
            Gophers[4].AnimationCurve.AddKey(0f, Gophers[4].Position);
            Gophers[4].AnimationCurve.AddKey(0.2f, new Vector2(899, 519 + 10));
            Gophers[4].AnimationCurve.AddKey(1f, new Vector2(899, -200));
            Gophers[4].AnimationCurve.ComputeTangents(Microsoft.Xna.Framework.CurveTangent.Smooth);

            Gophers[5] = new Gopher();
            Gophers[5].Position = new Vector2(1089, 446);
            Gophers[5].AnimationSpeed = 1.9f;
            Gophers[5].AnimationCurve = new PrireBex.Animation.Curve2D();
            Gophers[5].AnimationCurve.AddKey(0f, Gophers[5].Position);
            Gophers[5].AnimationCurve.AddKey(0.2f, new Vector2(1089, 446 + 10));
            Gophers[5].AnimationCurve.AddKey(1f, new Vector2(1089, -200));
            Gophers[5].AnimationCurve.ComputeTangents(Microsoft.Xna.Framework.CurveTangent.Smooth);
        }

        #endregion

        public override void Activate()
        {
            // Load resources
            SceneInstructions = ParentModule.Content.Load<Texture2D>(ResourcePool.LOCAL, @"Textures\Interface\Instructions\gopher_bombs");

            GopherPopup.LoadResources(ParentModule.Content);

            // The mission is used here only for its level layout, which Draw renders as the
            // background.
            BackgroundMission = ParentModule.Content.Load<Mission>(ResourcePool.LOCAL, @"Levels\GopherBombs");
            BackgroundMission.Load(ParentModule);

            // The hill layers are assigned in reverse of the file numbering; Draw places them at
            // different heights between the rows of gophers.
            HillsLayer1Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.LOCAL, @"Textures\Levels\GopherBombs\bombholes_3");
            HillsLayer2Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.LOCAL, @"Textures\Levels\GopherBombs\bombholes_2");
            HillsLayer3Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.LOCAL, @"Textures\Levels\GopherBombs\bombholes_1");

            GopherSheet = ParentModule.Content.Load<DynamicSpriteSheet>(ResourcePool.LOCAL, @"Textures\Entities\RabidGopher\GopherSheet");
            GopherPopupSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\gopher_popup");
            GopherJumpSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\gopher_jump");

            BombActivateSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb_arm");
            BombFailSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb_disarm");
            BombExplode1Sound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb");
            BombExplode1NoGoreSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb_nogore");
            BombExplode2Sound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb_2");
            BombExplode2NoGoreSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb_2_nogore");
            BombExplode3Sound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb_3");
            BombExplode3NoGoreSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.LOCAL, @"Sounds\Effects\bomb_3_nogore");

            // The particle emitter entity and each particle effect are touched before play; each
            // effect handle is disposed straight away, so nothing from these requests is kept
            // here.
            ParentModule.EntityFactory.PreloadEntity("ParticleEmitter");
            ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\gopher_popup").Dispose();
            ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\gopher_shoot").Dispose();
            ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\gopher_shoot_nogore").Dispose();
            ParentModule.EffectManager.ParticleManager.RequestEffect(@"Particles\bomb_explosion").Dispose();

            // All gophers are drawn around the centre of the sheet's first source rectangle.
            GopherOrigin = new Vector2(GopherSheet.SourceRectangle(0).Width * 0.5f, GopherSheet.SourceRectangle(0).Height * 0.5f);
            foreach (Gopher gopher in Gophers)
            {
                gopher.Animator = new DynamicSpriteSheetAnimator(GopherSheet);
                gopher.Animator.GoToFrame("rabid_gopher");
            }

            foreach (Bomb bomb in Bombs)
                bomb.LoadResources(ParentModule.Content);

            ParentModule.ImageOverlayManager.PushOverlay(SceneInstructions, true);

            // Reset runs before IsActive is set, so the first Update already sees a fresh state.
            Reset(false);

            IsActive = true;
        }

        public override void DeActivate()
        {
            IsActive = false;
            ParentModule.ClearGameResources();
        }

        /// <summary>
        /// Restores a fresh run: timers, difficulty, popup, bombs, gophers and input index.
        /// ParentModule.Timer is updated with 0 so the displayed clock clears right away.
        /// </summary>
        public override void Reset(bool executeEffects)
        {
            IsJumping = false;
            IsExploding = false;
            Duration = 0f;
            Timer = C_BASE_ARM_DELAY;
            ParentModule.Timer.Update(0f);
            CurrentArmDelay = C_BASE_ARM_DELAY;
            CurrentLeapDelay = C_BASE_LEAP_DELAY;
            CurrentButtonCount = C_BASE_BUTTON_COUNT;
            CurrentSequenceCount = 0;
            GopherPopup.Reset();

            foreach (Bomb bomb in Bombs)
            {
                bomb.IsActive = false;
                bomb.IsArmed = false;
            }

            foreach (Gopher gopher in Gophers)
                gopher.Reset();

            InputIndex = 0;
        }

        public override void Update(float elapsed)
        {
            // Nothing advances while the game is paused or before Activate.
            if (IsActive && !ParentModule.IsGamePaused)
            {
                // Duration measures how long the player lasted, so it stops once the gophers jump
                // and keeps that value for the time dialog.
                if (!IsJumping)
                {
                    Duration += elapsed;
                    ParentModule.Timer.Update(Duration);
                }

                GopherPopup.Update(elapsed);

                // With no sequence on screen the shared Timer counts down the arm delay; when it
                // expires the next sequence starts and Timer is reloaded with the leap delay,
                // which is how long the player has to enter it.
                if (!IsSequenceActive)
                {
                    Timer -= elapsed;
                    if (Timer <= 0f)
                    {
                        // Activate new sequence
                        Timer = CurrentLeapDelay;

                        GopherPopupSound.Play();

                        for (int i = 0; i < CurrentButtonCount; i++)
                        {
                            // Bombs and gophers 0 to CurrentButtonCount − 1 are used, so the
                            // required order is always by ascending index. Each gopher's Timer
                            // starts at 1 so the pop-up code below raises it from the offset
                            // position.
                            Bombs[i].Activate(Button.GetRandomType());
                            Gophers[i].IsActive = true;
                            Gophers[i].IsPopping = true;
                            Gophers[i].Timer = 1f;

                            // The pop-up particles spawn 10 pixels below the gopher's resting
                            // spot.
                            Vector2 pos = Gophers[i].AnimationCurve.Evaluate(0f);
                            pos.Y += 10f;
                            ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\gopher_popup", pos);
                        }
                    }
                }
                else
                {
                    // Handle logic
                    if (!IsJumping && !IsExploding)
                    {
                        #region [> HANDLE INPUT <]

                        // At most one button counts per frame.
                        ButtonType input_button = GetInputButton();
                        if (input_button != ButtonType.None)
                        {
                            // Only the bomb at InputIndex is compared, so the buttons must be
                            // entered in index order.
                            if (Bombs[InputIndex].ActiveButton == input_button)
                            {
                                #region [> CORRECT INPUT <]

                                // Correct input

                                BombActivateSound.Play();
                                Bombs[InputIndex].IsArmed = true;
                                InputIndex++;

                                // Check for end of sequence
                                bool finished = true;
                                // The sequence is complete when no active bomb is left unarmed.
                                foreach (Bomb bomb in Bombs)
                                {
                                    if (bomb.IsActive && !bomb.IsArmed)
                                    {
                                        finished = false;
                                        break;
                                    }
                                }

                                if (finished)
                                {
                                    // Sequence finished, start explosions
                                    IsExploding = true;
                                    // Timer now holds the pause before the next sequence; it is
                                    // loaded before CurrentArmDelay is shortened below, so the
                                    // first completion still waits 1.5 seconds.
                                    Timer = CurrentArmDelay;
                                    InputIndex = 0;

                                    for (int i = 0; i < CurrentButtonCount; i++)
                                    {
                                        // A per-iteration copy of i, because a for loop's variable
                                        // is shared by all the delegates and would read
                                        // CurrentButtonCount by the time they run.
                                        int index = i;
                                        // Explosions go off 0.1, 0.2, 0.3 … seconds from now, one
                                        // per bomb in index order.
                                        ParentModule.TaskScheduler.ScheduleTask(((float)i * C_ARM_ACCELERATION) + (C_ARM_ACCELERATION), delegate()
                                        {
                                            Gophers[index].Kill(0);

                                            // Particles
                                            if (PrireBex.Settings.Game.EnableGore)
                                            {
                                                // The gore setting chooses both the sound set and
                                                // the particle effect; each set plays one of three
                                                // sounds picked by RandomSoundIndex.
                                                switch (RandomSoundIndex())
                                                {
                                                    case 1:
                                                        BombExplode1Sound.Play();
                                                        break;
                                                    case 2:
                                                        BombExplode2Sound.Play();
                                                        break;
                                                    case 3:
                                                        BombExplode3Sound.Play();
                                                        break;
                                                }

                                                ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\gopher_shoot", Gophers[index].AnimationCurve.Evaluate(0f));
                                            }
                                            else
                                            {
                                                switch (RandomSoundIndex())
                                                {
                                                    case 1:
                                                        BombExplode1NoGoreSound.Play();
                                                        break;
                                                    case 2:
                                                        BombExplode2NoGoreSound.Play();
                                                        break;
                                                    case 3:
                                                        BombExplode3NoGoreSound.Play();
                                                        break;
                                                }

                                                ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\gopher_shoot_nogore", Gophers[index].AnimationCurve.Evaluate(0f));
                                            }

                                            // Deactivating the bomb is part of what lets
                                            // IsSequenceActive turn false so the next pause can
                                            // start.
                                            Bombs[index].IsActive = false;
                                            ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(@"Particles\bomb_explosion", Bombs[index].ButtonPosition);
                                        });
                                    }

                                    // IsExploding clears 0.5 seconds after the last explosion;
                                    // with three bombs that is 3 × 0.1 + 0.5 = 0.8 seconds.
                                    ParentModule.TaskScheduler.ScheduleTask(((float)CurrentButtonCount * C_ARM_ACCELERATION) + 0.5f, delegate()
                                    {
                                        IsExploding = false;
                                    });

                                    // The leap check runs before the button count rises, so it
                                    // uses the count of the sequence just finished.
                                    if (CurrentButtonCount == C_END_BUTTON_COUNT)
                                        CurrentLeapDelay = MathHelper.Max(C_MIN_LEAP_DELAY, CurrentLeapDelay - C_LEAP_ACCELERATION);

                                    CurrentArmDelay = Math.Max(C_MIN_ARM_DELAY, CurrentArmDelay - C_ARM_ACCELERATION);
                                    // On the 5th completion 5 % 5 == 0 raises 3 to 4; Math.Min
                                    // holds the count at 6 afterwards.
                                    CurrentSequenceCount++;
                                    if (CurrentSequenceCount % C_SEQ_PER_BUTTON == 0)
                                        CurrentButtonCount = Math.Min(C_END_BUTTON_COUNT, CurrentButtonCount + 1);
                                }

                                #endregion
                            }
                            else
                            {
                                #region [> INCORRECT INPUT <]

                                // Incorrect input

                                // Reset
                                InputIndex = 0;
                                // A wrong button disarms every active bomb and restarts from the
                                // first; the leap timer is not reloaded, so the mistake costs
                                // time.
                                foreach (Bomb bomb in Bombs)
                                    if (bomb.IsActive) bomb.IsArmed = false;

                                BombFailSound.Play();

                                #endregion
                            }
                        }

                        // During input the shared Timer counts the leap delay; this also runs on
                        // the frame that completes a sequence, taking one frame off the pause just
                        // loaded.
                        Timer -= elapsed;
                        if (Timer <= 0f)
                        {
                            // Start jumping
                            IsJumping = true;

                            // Once jumping starts, input and the Duration clock stay stopped until
                            // Reset.
                            GopherJumpSound.Play();

                            foreach (Gopher gopher in Gophers)
                                gopher.Jump();
                        }

                        #endregion
                    }

                    #region [> UPDATE GOPHERS <]

                    // Each gopher is handled as dead, jumping, or active and possibly popping,
                    // checked in that order; its animator advances every frame while a sequence is
                    // active.
                    foreach (Gopher gopher in Gophers)
                    {
                        if (gopher.IsDead)
                        {
                            // A killed gopher waits for its animation to stop, then sinks by
                            // C_POP_Y_OFFSET while Timer rises at 4 per second, and is reset when
                            // Timer reaches 1.
                            if (gopher.Animator.IsStopped)
                            {
                                // Hide gopher
                                gopher.Timer += elapsed * 4f;
                                if (gopher.Timer >= 1f)
                                    gopher.Reset();
                                else
                                {
                                    gopher.Position = gopher.AnimationCurve.Evaluate(0f);
                                    gopher.Position.Y += Gopher.C_POP_Y_OFFSET * gopher.Timer;
                                }
                            }
                        }
                        else if (gopher.IsJumping)
                        {
                            // Jump move the gopher
                            if (gopher.Timer < 1f)
                            {
                                // Jump progress moves along the curve at AnimationSpeed per
                                // second; once it passes 1 the gopher is reset.
                                gopher.Timer += elapsed * gopher.AnimationSpeed;
                                gopher.Position = gopher.AnimationCurve.Evaluate(gopher.Timer);
                            }
                            else
                            {
                                // Stop gophers
                                gopher.Reset();

                                // Check if all gophers landed
                                bool all_landed = true;
                                // The popup is scheduled one second after a reset leaves no gopher
                                // reporting IsJumping.
                                foreach (Gopher gopher2 in Gophers)
                                    if (gopher2.IsJumping)
                                    {
                                        all_landed = false;
                                        break;
                                    }

                                if (all_landed)
                                {
                                    // Display gopher attack
                                    ParentModule.TaskScheduler.ScheduleTask(1f, GopherPopup.Show);
                                }
                            }
                        }
                        else if (gopher.IsActive)
                        {
                            #region [> POP UP GOPHER <]

                            // Popping runs Timer down from 1 at 4 per second, so the gopher rises
                            // from the offset to its resting spot in 0.25 seconds and then plays
                            // its pop-up frames.
                            if (gopher.IsPopping)
                            {
                                gopher.Timer -= elapsed * 4f;
                                if (gopher.Timer <= 0f)
                                {
                                    gopher.Position = gopher.AnimationCurve.Evaluate(0f);
                                    gopher.IsPopping = false;
                                    gopher.Animator.Play("rabid_gopher_popup_01", "rabid_gopher_popup_05", false);
                                }
                                else
                                {
                                    gopher.Position = gopher.AnimationCurve.Evaluate(0f);
                                    gopher.Position.Y += Gopher.C_POP_Y_OFFSET * gopher.Timer;
                                }
                            }

                            #endregion
                        }
                        gopher.Animator.Update(elapsed);
                    }

                    #endregion
                }

                // Entities update every running frame, whether or not a sequence is active.
                ParentModule.EntityManager.Update(elapsed);
            }
        }

        /// <summary>
        /// Splits the random float at 0.3 and 0.6: 0.45 gives 2, and 0.6 or more gives 3.
        /// </summary>
        private int RandomSoundIndex()
        {
            float f = DreamRandom.Float();
            if (f < 0.3f) return 1;
            else if (f < 0.6f) return 2;
            else return 3;
        }

        /// <summary>
        /// A, B, X and Y are checked in that order, so if two are newly pressed in one frame the
        /// earlier one wins and the other is dropped.
        /// </summary>
        private ButtonType GetInputButton()
        {
            if (GameModule.MasterPlayerInput.ButtonA.IsNewlyPressed)
                return ButtonType.A;
            else if (GameModule.MasterPlayerInput.ButtonB.IsNewlyPressed)
                return ButtonType.B;
            else if (GameModule.MasterPlayerInput.ButtonX.IsNewlyPressed)
                return ButtonType.X;
            else if (GameModule.MasterPlayerInput.ButtonY.IsNewlyPressed)
                return ButtonType.Y;

            return ButtonType.None;
        }

        /// <summary>
        /// The order builds depth: background, back hills, odd-index gophers, the middle hill layer
        /// at Y 352, even-index gophers, the front layer at Y 457, then bombs, clock, effects and
        /// popup on top, so each hill layer covers the gophers drawn before it.
        /// </summary>
        public override void Draw()
        {
            if (IsActive)
            {
                ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

                BackgroundMission.Level.Layout.DrawBackground(ParentModule.SpriteBatch, BackgroundMission.Level.Resources, Clip, true, true);
                ParentModule.SpriteBatch.Draw(HillsLayer1Texture, Vector2.Zero, Color.White);
                DrawGopher(1);
                DrawGopher(3);
                DrawGopher(5);
                ParentModule.SpriteBatch.Draw(HillsLayer2Texture, new Vector2(0, 352), Color.White);
                DrawGopher(0);
                DrawGopher(2);
                DrawGopher(4);
                ParentModule.SpriteBatch.Draw(HillsLayer3Texture, new Vector2(0, 457), Color.White);
                foreach (Bomb bomb in Bombs)
                    if (bomb.IsActive) bomb.Draw(ParentModule.SpriteBatch, !ParentModule.IsGamePaused);

                ParentModule.Timer.Draw(ParentModule.SpriteBatch);
                ParentModule.EffectManager.Draw();
                GopherPopup.Draw(ParentModule.SpriteBatch);

                ParentModule.SpriteBatch.End();
            }
        }

        /// <summary>
        /// Only active gophers are drawn, at their current Position around the shared GopherOrigin
        /// and with their own Scale.
        /// </summary>
        private void DrawGopher(int index)
        {
            if (Gophers[index].IsActive)
            {
                ParentModule.SpriteBatch.Draw(
                    Gophers[index].Animator.Texture,
                    Gophers[index].Position,
                    Gophers[index].Animator.FrameRectangle,
                    Color.White,
                    0f,
                    GopherOrigin,
                    Gophers[index].Scale,
                    SpriteEffects.None,
                    1f);
            }
        }
    }
}
