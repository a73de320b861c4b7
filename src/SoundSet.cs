/*
 * A pool of SoundEffectInstances made from one SoundEffect and used round-robin, so the same
 * effect can overlap up to numInstances times. Play sets up and starts the instance at index, then
 * advances index and wraps it to 0: with 3 instances, successive plays use 0, 1, 2, 0. Pause,
 * Resume and Stop act on the whole pool.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace GravityPong
{
    public class SoundSet
    {
        private List<SoundEffectInstance> sound;
        private int index;

        public SoundSet(SoundEffect sfx, int numInstances)
        {
            // Adds to the global count kept by SoundHandler.
            SoundHandler.instances += numInstances;
            index = 0;
            sound = new List<SoundEffectInstance>();
            for (int i = 0; i < numInstances; i++)
            {
                sound.Add(sfx.CreateInstance());
            }
        }

        public void Play(float volume, float pitch, float pan)
        {
            sound[index].Volume = volume;
            sound[index].Pitch = pitch;
            sound[index].Pan = pan;
            sound[index].Play();
            // Advancing after playing means the next call reuses the oldest instance once the pool
            // has wrapped around.
            index++;
            if (index >= sound.Count)
            {
                index = 0;
            }
        }
        public void Pause()
        {
            for (int i = sound.Count - 1; i >= 0; i--)
            {
                sound[i].Pause();
            }
        }
        public void Resume()
        {
            for (int i = sound.Count - 1; i >= 0; i--)
            {
                // Only paused instances are resumed, so stopped ones stay silent.
                if (sound[i].State == SoundState.Paused)
                {
                    sound[i].Resume();
                }
            }
        }
        public void Stop()
        {
            for (int i = sound.Count - 1; i >= 0; i--)
            {
                sound[i].Stop();
            }
        }
    }
}
