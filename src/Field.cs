using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GravityPong
{
    /// <summary>
    /// A decorative sprite drawn at screen center that spins at dth radians per second and mirrors
    /// itself on a fixed timer.
    /// </summary>
    public class Field
    {
        Picture pic;
        float th;               //Rotation
        float dth;              //Rate of rotation

        float flipTime;         //Time LOCK for flip
        const float FLIP = 0.1f;  //Time interval for flip
        SpriteEffects flipEffect;

        public float Th { get { return th; } set { th = value; } }

        //Set field with Picture img, at angle theta
        public Field(Picture img, float theta)
        {
            pic = img;
            th = theta;
            dth = 0.0f;
            // It toggles every FLIP seconds. The leftover time is carried over with += below, so
            // the rhythm stays steady, but only one toggle happens per call.
            flipTime = FLIP;
            flipEffect = SpriteEffects.None;
        }

        //Set field with Picture img, at angle theta, turning at deltath, at random status
        public Field(Picture img, float theta, float deltath)
        {
            pic = img;
            th = theta;
            dth = deltath;
            flipTime = FLIP;
            // The starting mirror state is random, so several fields created together do not blink
            // in sync.
            if (Utility.Random() >= 0.5)
            {
                flipEffect = SpriteEffects.FlipHorizontally;
            }
            else
            {
                flipEffect = SpriteEffects.None;
            }
        }

        //Cange direction of rotation
        public void flipDTh()
        {
            dth *= -1;
        }

        public void Update(float elapsed)
        {
            flipTime -= elapsed;
            if(flipTime <= 0)
            {
                if(flipEffect == SpriteEffects.None)
                {
                    flipEffect = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    flipEffect = SpriteEffects.None;
                }
                flipTime += FLIP;
            }
            // Rotation is per second here, unlike Particle, whose spin is per frame.
            Th += dth * elapsed;
        }

        //Draw
        public void Draw(SpriteBatch batch)
        {
            // Negated because screen y points down, so a positive Th turns counterclockwise on
            // screen. Paddle uses the same convention.
            batch.Draw(pic.Img, Utility.screenCenter, null, pic.Color, -Th, pic.Origin, pic.Scale, flipEffect, 0f);
        }
    }
}
