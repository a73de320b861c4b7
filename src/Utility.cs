/*
 * Holds shared static helpers for the game: screen geometry, a seeded random sequence, polar and
 * Cartesian conversions, angle checks, button-state edge detection and on-screen button labels.
 * The random functions all reseed from and write back one static seed, so every caller, drawing
 * included, advances the same sequence. RectangleF gives float rectangle tests.
 * SerializableDictionary writes and reads dictionaries as item, key and value XML elements, and
 * the numbered subclasses change only the root element name.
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
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace GravityPong {
    public class Utility {//helper methods
        //variables
        public static Vector2 screenSize;
        public static Vector2 screenCenter;
        public static Vector2 screenOrigin;
        public static float screenRadius;
        public static Rectangle playingField;
        /// <summary>
        /// seed is both the state of the random sequence and the scale used to turn a result back
        /// into a new seed.
        /// </summary>
        public static int maxseed = 84687275;
        public static int seed = maxseed;
        public static string message = "";
        public const string SAVEFILE = "GravityPong_Save_data";//mobile specific
        public const string SAVEFILEWINDOWS = "data.xml";
        public const string CONTAINER = "GravityPong_Save";
        public static Dictionary<Buttons, Picture> ButtonTexts;
        public static StorageDevice storageDevice;
        //methods
        public static float scaleFactor {
            // Scales sizes tuned for a 240-pixel screen radius; a radius of 480 gives 2.
            get {
                return screenRadius / 240;
            }
        }
        /// <summary>
        /// Removes ICE_EFFECT from the full enum list before returning it.
        /// </summary>
        public static PType[] allPTypes() {//create an array of all the powerup types in the enums, except the ice effect, which is secret
            List<PType> list = GetValues<PType>();
            list.Remove(PType.ICE_EFFECT);
            return list.ToArray();
        }
        /// <summary>
        /// An enum's public static fields are its members, so their values give every constant in
        /// declaration order; a non-enum type gives an empty list.
        /// </summary>
        public static List<T> GetValues<T>() {//this uses reflections to get all int constants within any enum
            Type realType = typeof(T);
            List<T> list = new List<T>();
            if(realType.IsEnum) {
                System.Reflection.FieldInfo[] enums = realType.GetFields(System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.Public);
                foreach (System.Reflection.FieldInfo field in enums) {
                    list.Add((T)field.GetValue(null));
                }
            }
            return list;
        }
        /// <summary>
        /// Each call builds a generator from the stored seed, takes one value, and stores that
        /// value times maxseed as the next seed, so the sequence is fixed by the starting seed.
        /// </summary>
        public static float Random() {//this is my own random function
            Random curr = new Random(seed);
            double result = curr.NextDouble();
            seed = (int)(result * maxseed);
            return (float)result;
        }
        public static float Random(float min, float max) {
            Random curr = new Random(seed);
            double result = curr.NextDouble();
            seed = (int)(result * maxseed);
            return (float)(min + (max - min) * result);
        }
        public static int RandInt(int num) {
            Random curr = new Random(seed);
            int result = curr.Next(num);
            // The next seed comes from a second draw, not from the returned integer.
            seed = (int)(curr.NextDouble() * maxseed);
            return result;
        }
        public static Vector2 pol2cart(Vector2 global, float r, float angle) {//circular coordiantes (normalized)
            return new Vector2((float)(global.X + r * Math.Cos(angle)), (float)(global.Y - r * Math.Sin(angle)));
        }
        /// <summary>
        /// dr is the outward radial speed and dtheta the tangential one; the Y terms are negated
        /// because screen Y grows downward.
        /// </summary>
        public static Vector2 polvel2cart(float dtheta, float dr, float r, float angle) {
            return new Vector2((float)(dr * Math.Cos(angle) - dtheta * Math.Sin(angle)), (float)(-dr * Math.Sin(angle) - dtheta * Math.Cos(angle)));
        }
        public static Vector2 screenpol2cart(float r, float angle) {//circular coordinates using screen as center, with r set as number of radii away
            return new Vector2((float)(screenCenter.X + r * screenRadius * Math.Cos(angle)), (float)(screenCenter.Y - r * screenRadius * Math.Sin(angle)));
        }
        /// <summary>
        /// Returns distance in X and angle in Y. Atan gives an angle between -π/2 and π/2; the
        /// quadrant checks, with Y flipped for the screen, move it into 0 to 2π. A point up and to
        /// the left gives a negative Atan result, and adding π puts it in the second quadrant. When
        /// the point is straight above or below, the division yields an infinity and Atan returns a
        /// right angle.
        /// </summary>
        public static Vector2 cart2pol(Vector2 global, Vector2 pos) {//normalized
                //r,theta
            float angle = (float)Math.Atan((global.Y - pos.Y) / (pos.X - global.X));
            if (pos.Y <= global.Y && pos.X >= global.X) {                //Q1 cos +, sin +
                //nothing
            } else if (pos.Y <= global.Y && pos.X < global.X) {          //Q2 cos -, sin +
                angle = MathHelper.Pi + angle;
            } else if (pos.Y > global.Y && pos.X < global.X) {           //Q3 cos -, sin -
                angle = MathHelper.Pi + angle;
            } else if (pos.Y > global.Y && pos.X >= global.X) {           //Q4 cos +, sin -
                angle = MathHelper.TwoPi + angle;
            }
            return new Vector2(Vector2.Distance(global,pos),angle);           
        }
        public static float angleFromPaddle(Ball b, Paddle p) {//measures how perpendicular relative to the paddle the ball is heading
            float relative = b.Th - p.Th;
            // WrapAngle keeps the difference between -π and π, so the sign tells which side of the
            // paddle angle the ball lies on.
            relative = MathHelper.WrapAngle(relative);
            return relative;
        }
        public static void drawButtonFunction(SpriteBatch batch, SpriteFont font, Buttons button, Vector2 screenPos, string label, Color textColor, float scale, float textScale, Vector2 textOffset) {
            batch.Draw(ButtonTexts[button].Img, screenPos, null, Color.White,0f,ButtonTexts[button].Origin, ButtonTexts[button].Scale*0.66f * scale, SpriteEffects.None, 0f);
            // The label sits at an offset given as a fraction of the screen size and is scaled
            // with the screen radius.
            batch.DrawString(font, ":" + label, screenPos + textOffset * screenSize, textColor, 0f, Vector2.Zero, scaleFactor * textScale, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Tests the angle and its copies shifted by one turn each way, so a range that crosses
        /// zero still works: 6.2 is inside -0.2 to 0.2 because 6.2 - 2π is about -0.08.
        /// </summary>
        public static bool withinAng(float angle, float minang, float maxang) {//checks loops
            float twopi = MathHelper.TwoPi;
            if ((angle >= minang && angle <= maxang) || (angle - twopi >= minang && angle - twopi <= maxang) || (angle + twopi >= minang && angle + twopi <= maxang)) {
                return true;
            }
            return false;
        }

        public static Vector2 reflectVec(Vector2 normal, Vector2 vec) {//standard reflection calculated
            return vec - 2f * Vector2.Dot(vec, normal) * normal;
        }
        public static float toPercent(float currentval, float min, float max) {
            // Clamped to 0 to 1: a value of 5 between 0 and 4 gives 1.
            return MathHelper.Clamp((currentval - min) / (max - min), 0, 1);
        }
        public static bool insideRec(Vector2 v, Rectangle r) {
            // The edges are excluded, so a point on the border is outside.
            return (v.X > r.Left && v.X < r.Right && v.Y > r.Top && v.Y < r.Bottom);
        }
        /// <summary>
        /// Compares this frame's button state with last frame's: down after up is PRESSED, down
        /// twice is HELD, up after down is RELEASED, up twice is IDLE.
        /// </summary>
        public static State updateState(bool thisTimeDown, bool lastTimeDown) {
            if (thisTimeDown && !lastTimeDown) {
                return State.PRESSED;
            } else if (thisTimeDown && lastTimeDown) {
                return State.HELD;
            } else if (!thisTimeDown && lastTimeDown) {
                return State.RELEASED;
            } else {
                return State.IDLE;
            }
        }
    }
    public class RectangleF {//rectangle that works exclusively in floats, all others are int
        public float Left;
        public float Top;
        public float Width;
        public float Height;

        public RectangleF(float left, float top, float width, float height) {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// True when any corner of rect lies inside this rectangle, edges included. A rect that
        /// fully encloses this one, with all its corners outside, gives false.
        /// </summary>
        public bool Contains(RectangleF rect) {
            bool result = false;
            if (rect.Left >= Left && rect.Left <= (Left + Width)) {
                if (rect.Top >= Top && rect.Top <= (Top + Height)) {
                    result = true;
                } else if ((rect.Top + rect.Height) >= Top && (rect.Top + rect.Height) <= (Top + Height)) {
                    result = true;
                }
            } else if ((rect.Left + rect.Width) >= Left && (rect.Left + rect.Width) <= (Left + Width)) {
                if (rect.Top >= Top && rect.Top <= (Top + Height)) {
                    result = true;
                } else if ((rect.Top + rect.Height) >= Top && (rect.Top + rect.Height) <= (Top + Height)) {
                    result = true;
                }
            }
            return result;
        }
        public bool Contains(Vector2 point) {
            bool result = false;
            if (point.X >= Left && point.X <= (Left + Width) && point.Y >= Top && point.Y <= (Top + Height)) {
                result = true;
            }
            return result;
        }
    }
    #region DictionaryFunctions
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable {
        #region IXmlSerializable Members
        public System.Xml.Schema.XmlSchema GetSchema() {
            return null;
        }

        /// <summary>
        /// Expects item elements each holding a key and a value element. An empty dictionary
        /// element is consumed by the first Read and the method returns. Add throws on a repeated
        /// key.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader) {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                this.Add(key, value);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the item elements; the enclosing root element comes from the XmlSerializer
        /// that calls this.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer) {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (TKey key in this.Keys) {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        #endregion
    }
    /// <summary>
    /// Each numbered subclass differs only in its XML root element name.
    /// </summary>
    [XmlRoot("dictionary1")]
    public class SDictionary1<TKey, TValue> : SerializableDictionary<TKey, TValue> {
    }
    [XmlRoot("dictionary2")]
    public class SDictionary2<TKey, TValue> : SerializableDictionary<TKey, TValue> {
    }
    [XmlRoot("dictionary3")]
    public class SDictionary3<TKey, TValue> : SerializableDictionary<TKey, TValue> {
    }
    [XmlRoot("dictionary4")]
    public class SDictionary4<TKey, TValue> : SerializableDictionary<TKey, TValue> {
    }
    [XmlRoot("dictionary5")]
    public class SDictionary5<TKey, TValue> : SerializableDictionary<TKey, TValue> {
    }
    [XmlRoot("dictionary6")]
    public class SDictionary6<TKey, TValue> : SerializableDictionary<TKey, TValue> {
    }
    #endregion
}
