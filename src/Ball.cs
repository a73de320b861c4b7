/*
 * Moves a ball in polar coordinates around the screen center, with R measured in screen radii and
 * Th in radians, and draws it with its effect overlays. The property setters enforce the motion
 * rules: R reflects off the world's inner and outer radii, Th wraps into one turn, and DR and DTh
 * are clamped to the ball's speed limits. Update applies per-frame effect accelerations and
 * particles, then integrates position through those setters. deflect and passthrough are the
 * paddle-contact responses; they reshape the speeds and fire sounds, rumble, powerups,
 * achievements and ball copies according to the ball's and paddle's effect strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityPong {
    public class Ball {
        /// <summary>
        /// The three Norm values are the speed limits the constructor copies into dRmax, dThmax and
        /// dThmin.
        /// </summary>
        public const float dRmaxNorm = 0.6f;
        public const float dThminNorm = 0.4f;
        public const float dThmaxNorm = 1.45f;
        public const float dRmaxMax = 0.85f;
        public const float dThminMin = 0.30f;
        public const float dThmaxMax = 4.3f;
        public const float defaultDTh2P = 0.72f;
        public const float defaultDThMultiP = 0.57f;

        /// <summary>
        /// Sprites keyed by name; "ball", "poof", "para" and "ice" are read directly, and any
        /// effect string with a matching key is drawn as an overlay.
        /// </summary>
        private Dictionary<string, Picture> pics;
        private List<string> effects;
        private float r;
        private float th;
        private float dr;
        private float dth;

        private float dRmax;
        private float dThmin;
        private float dThmax;

        private GameWorld world;
        private GameOptions options;

        /// <summary>
        /// Draws uniformly from -0.45 to 0.45 and redraws while the magnitude is under 0.04, so the
        /// result is never near zero. Each draw advances Utility.seed.
        /// </summary>
        public static float defaultDR {
            get {
                float result = Utility.Random(-0.45f, 0.45f);
                while (Math.Abs(result) < 0.04f) {
                    result = Utility.Random(-0.45f, 0.45f);
                }
                return result;
            }
        }
        public float R {//distance from center
            get {
                return r;
            }
            // Reflection mirrors the overshoot once: with rMax 1.0, setting 1.05 gives 0.95 and
            // reverses dr. The sign flip writes dr directly and skips the DR clamp, which is
            // harmless because negation keeps the magnitude.
            set {
                r = value;
                //if the ball is out of bounds, take the amount of pixels it overflows,
                //and add the same amount on back into the map
                //so that it goes back the same way its coming from
                if (r > world.rMax) {
                    r = world.rMax - (r - world.rMax);
                    dr *= -1;
                    SoundHandler.Play(SoundHandler.bounce, options.Sfxvol);
                } else if (r < world.rMin) {
                    r = world.rMin + (world.rMin - r);
                    dr *= -1;
                    SoundHandler.Play(SoundHandler.bounce, options.Sfxvol);
                }
            }
        }
        public float Th {//angular direction
            get {
                return th;
            }
            // Wraps into the 0 to 2π range, so 7.0 becomes about 0.717 and -0.5 becomes about
            // 5.783.
            set {
                th = value;
                //if the theta value is higher or lower than 2 pi, reset to lower
                if (th > MathHelper.TwoPi) {
                    th %= MathHelper.TwoPi;
                }
                if (th < 0) {
                    th += MathHelper.TwoPi;
                }
            }
        }
        public float DR {
            get {
                return dr;
            }
            // Only the magnitude is capped, keeping direction: 0.9 becomes 0.6 under the normal
            // limit.
            set {
                dr = value;
                //check if radial speed is within bounds
                if (Math.Abs(dr) > dRmax) {
                    dr = Math.Sign(dr) * dRmax;
                }
            }
        }
        public float DTh {
            get {
                return dth;
            }
            // Both ends are enforced on the magnitude: 0.2 becomes 0.4 and -2.0 becomes -1.45
            // under the normal limits. Math.Sign(0) is 0, so a zero angular speed stays zero
            // instead of being raised to the minimum.
            set {
                dth = value;
                
                //check if angular speed is within bounds
                if (Math.Abs(dth) > dThmax) {
                    dth = Math.Sign(dth) * dThmax;
                }
                if (Math.Abs(dth) < dThmin) {
                    dth = Math.Sign(dth) * dThmin;
                }
            }
        }
        /// <summary>
        /// Effects are matched by string with Contains; duplicate entries are allowed.
        /// </summary>
        public List<string> Effects {
            get {
                return effects;
            }
            set {
                effects = value;
            }
        }

        /// <summary>
        /// The world and speed limits are assigned before the property setters run, because the R
        /// setter reads world.rMin and rMax and the DR and DTh setters read the limits; routing the
        /// start values through the setters clamps and wraps them.
        /// </summary>
        public Ball(Dictionary<string, Picture> imgs, float rpos, float thpos, float drnow, float dthnow, GameWorld w) {
            pics = imgs;
            effects = new List<string>();
            world = w;
            options = w.options;
            dRmax = dRmaxNorm;
            dThmax = dThmaxNorm;
            dThmin = dThminNorm;

            R = rpos;
            Th = thpos;
            DR = drnow;
            DTh = dthnow;
        }

        /// <summary>
        /// Reverses angular direction and speeds it up by 4 percent. The push is the ball's offset
        /// from the paddle center as a fraction of half the width, capped at 1, signed and scaled
        /// by 0.33. With center 0.5, width 0.2 and R 0.55 the fraction is 0.5 and push is 0.165. If
        /// push shares the sign of DR, angular speed loses half the push (0.0825); otherwise it
        /// gains it. The adjustment uses the sign of DTh after reversal.
        /// </summary>
        public void deflect(Paddle pad) {//function used when ball is deflected off of paddle
            DTh *= -1.04f;
            float center = pad.Center;
            float push = Utility.toPercent(Math.Abs(R - center), 0, pad.Width / 2) * Math.Sign(R - center) * 0.33f;
            if (Math.Sign(push) == Math.Sign(DR)) {
                DTh -= Math.Abs(push) * Math.Sign(DTh) * 0.5f;
            } else {
                DTh += Math.Abs(push) * Math.Sign(DTh) * 0.5f;
            }
            DR += push;

            SoundHandler.Play(SoundHandler.bounce, options.Sfxvol);
            // Rumble strength follows the new angular speed. A speed of 1.0 gives 0.48, and
            // the floor is 0.15.
            float rum = MathHelper.Clamp(0.55f * Math.Abs(DTh) - 0.07f,0.15f,0.7f);
            pad.Owner.Rumble(GameWorld.HitRumbleTime,rum);
            if (Effects.Contains("electric")) {
                // Replaces the radial speed just set by the push with a random one inside the
                // current limit.
                DR = Utility.Random(-dRmax, dRmax);
                SoundHandler.Play(SoundHandler.buzz, options.Sfxvol);
            }
            if (Effects.Contains("freeze")) {
                // addPowerup appends, so the last list element is the new ice effect; its owner is
                // set before it is deployed.
                world.addPowerup(PType.ICE_EFFECT);
                world.Powerups[world.Powerups.Count-1].Owner = pad.Owner;
                world.deployPowerUp(world.Powerups[world.Powerups.Count-1]);
                SoundHandler.Play(SoundHandler.chill, options.Sfxvol);
                // Three or more "paddlechill" entries on the paddle unlock goal 40.
                int counter = 0;
                foreach (string str in pad.Effects) {
                    if (str == "paddlechill") {
                        counter++;
                    }
                }
                if (counter >= 3) {
                    options.achieveGoals[40].update(options, true);
                }
            }
            if (pad.Effects.Contains("paddlemirror")) {
                world.copyBall(this, true, false);
                // Goal 41 is updated once per deployed REWIND powerup owned by this paddle's
                // owner.
                foreach (Powerup p in world.Powerups) {
                    if (p.Type == PType.REWIND && p.State == CollectState.DEPLOYED && p.Owner == pad.Owner) {
                        options.achieveGoals[41].update(options, true);
                    }
                }
            }
            if (Effects.Contains("cash")) {
                pad.Owner.Points += 3;
                SoundHandler.Play(SoundHandler.cash, options.Sfxvol);
                options.achieveGoals[44].update(options, 3);
            }
            if (Effects.Contains("acid")) {
                options.achieveGoals[31].update(options, true);
            }
        }
        /// <summary>
        /// The same shape as deflect for a paddle the ball passes through: angular direction is
        /// kept while speed grows by 4 percent, the push scale is 0.15, and "tubechill" entries are
        /// counted.
        /// </summary>
        public void passthrough(Paddle pad) {
            DTh *= 1.04f;
            float center = pad.Center;
            float push = Utility.toPercent(Math.Abs(R - center), 0, pad.Width / 2) * Math.Sign(R - center) * 0.15f;
            if (Math.Sign(push) == Math.Sign(DR)) {
                DTh -= Math.Abs(push) * Math.Sign(DTh) * 0.5f;
            } else {
                DTh += Math.Abs(push) * Math.Sign(DTh) * 0.5f;
            }
            DR += push;

            SoundHandler.Play(SoundHandler.passthrough, options.Sfxvol);
            float rum = MathHelper.Clamp(0.55f * Math.Abs(DTh) - 0.07f, 0.15f, 0.7f);
            pad.Owner.Rumble(GameWorld.HitRumbleTime, rum);
            if (Effects.Contains("electric")) {
                DR = Utility.Random(-dRmax,dRmax);
                SoundHandler.Play(SoundHandler.buzz, options.Sfxvol);
            }
            if (Effects.Contains("freeze")) {
                world.addPowerup(PType.ICE_EFFECT);
                world.Powerups[world.Powerups.Count - 1].Owner = pad.Owner;
                world.deployPowerUp(world.Powerups[world.Powerups.Count -1]);
                SoundHandler.Play(SoundHandler.chill, options.Sfxvol);
                int counter = 0;
                foreach (string str in pad.Effects) {
                    if (str == "tubechill") {
                        counter++;
                    }
                }
                if (counter >= 3) {
                    options.achieveGoals[40].update(options, true);
                }
            }
            if (pad.Effects.Contains("tubemirror")) {
                // Advances this ball by one frame's worth of seconds, converted from
                // Game.TICKSPERFRAME ticks, before copyBall is called.
                Update((float)TimeSpan.FromTicks(Game.TICKSPERFRAME).TotalSeconds);//use mirror ball in the future
                world.copyBall(this, true, false);
            }
            if (Effects.Contains("cash")) {
                pad.Owner.Points += 3;
                SoundHandler.Play(SoundHandler.cash, options.Sfxvol);
            }
        }

        /// <summary>
        /// Effects first scale the speeds so the integration below uses them this frame. Rocket
        /// multiplies both speeds by 1 plus 0.3 times elapsed, about 0.5 percent per frame at 1/60
        /// s, until the setters clamp them; parachute shrinks them the same way, though DTh cannot
        /// drop under dThmin. Each active effect adds one particle per frame.
        /// </summary>
        public void Update(float elapsed) {
            //effects that need to always run
            if (Effects.Contains("rocket")) {
                DR += DR * 0.3f * elapsed;
                DTh += DTh * 0.3f * elapsed;
                Particle p = new Particle(Utility.screenpol2cart(r, th), Vector2.Zero, Color.White, pics["poof"],pics["poof"].Scale, Utility.Random() * MathHelper.Pi, Utility.Random(), 2.0f);
                p.Fade = true;
                world.LowParticles.Add(p);
            }
            if (Effects.Contains("parachute")) {
                DR -= DR * 0.3f * elapsed;
                DTh -= DTh * 0.3f * elapsed;
                Vector2 vel = Utility.polvel2cart(DTh, DR, R, Th);
                // The parachute sprite is rotated to follow the ball's screen-space velocity.
                Particle p = new Particle(Utility.screenpol2cart(r, th), Vector2.Zero, Color.White, pics["para"], pics["para"].Scale, -(float)Math.Atan2(vel.X,vel.Y), 0.0f, 0.0f);
                world.LowParticles.Add(p);
            }
            if (Effects.Contains("freeze")) {
                Particle p = new Particle(Utility.screenpol2cart(r, th), 10.0f * new Vector2(Utility.Random() * Utility.scaleFactor, Utility.Random() * Utility.scaleFactor), Color.White, pics["ice"], pics["ice"].Scale, Utility.Random() * MathHelper.Pi / 4, Utility.Random(), 2.0f);
                p.Fade = true;
                world.LowParticles.Add(p);
            }
            //then update the whole
            R += DR * elapsed;
            // Going through the Th and R setters wraps the angle and bounces the ball off the
            // world's radii.
            Th += DTh * elapsed;
        }
        /// <summary>
        /// The ball sprite is drawn first and each effect with a matching picture is layered on
        /// top. The random rotation for "electric" also advances Utility.seed, so drawing affects
        /// the shared random sequence.
        /// </summary>
        public void Draw(SpriteBatch batch) {
            //draw all effect pics
            Vector2 origin = Utility.screenpol2cart(R, Th);
            batch.Draw(pics["ball"].Img, origin, null, pics["ball"].Color, 0f, pics["ball"].Origin,pics["ball"].Scale, SpriteEffects.None, 0f);
            foreach (string str in effects) {
                if (pics.ContainsKey(str)) {
                    float rotation = 0f;
                    if (str.Equals("electric")) {
                        rotation = Utility.Random() * MathHelper.Pi * 2;
                    }
                    batch.Draw(pics[str].Img, origin, null, pics[str].Color, rotation, pics[str].Origin, pics[str].Scale, SpriteEffects.None, 0f);
                }
            }
        }
    }
}
