/*
 * Holds the game's loaded sound effects and a shared list of playing SoundEffectInstance objects,
 * with static helpers that work on that list by ref. AddSFXInstance creates, configures and plays
 * an instance, then appends it, and once the list grows past 50 it runs a cleanup pass. The other
 * helpers dispose stopped instances, pause or resume live ones, or stop and clear them all at
 * shutdown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace BattleHighSB
{
    public struct BHSFXList
    {

        public List<SoundEffectInstance> SFXIntList;

        public SoundEffect Buzz;
        public SoundEffect MenuClick;
        public SoundEffect MenuSelect;


        public SoundEffect[] Jumps;

        public Dictionary<string, SoundEffect> Attacks;


        public static void UpdateSFXInstanceList(ref List<SoundEffectInstance> sfxList)
        {
            // Walks backwards so that removing item i does not shift the items still to be
            // visited.
            for (int i = sfxList.Count - 1; i >= 0; i--)
            {
                if (sfxList[i].State == SoundState.Stopped)
                {
                    sfxList[i].Dispose();
                    sfxList.Remove(sfxList[i]);
                }
            }
        }

        public static void CleanSFXInstanceList(ref List<SoundEffectInstance> sfxList)
        {
            int c = sfxList.Count - 1;
            try
            {
                // A disposed instance is removed now. A stopped one is only disposed on this pass
                // and stays in the list until a later pass removes it.
                for (int i = c; i >= 0; i--)
                {
                    if (sfxList[i].IsDisposed)
                    {
                        sfxList.Remove(sfxList[i]);
                    }
                    else if (sfxList[i].State == SoundState.Stopped)
                    {
                        sfxList[i].Dispose();

                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public static void EmptySFXInstanceList(ref List<SoundEffectInstance> sfxList)
        {
            foreach (SoundEffectInstance sfx in sfxList)
            {
                if (!sfx.IsDisposed)
                {
                    sfx.Stop();
                    sfx.Dispose();
                }
            }

            sfxList.Clear();
        }

        public static void PauseResumeSFXInstanceList(ref List<SoundEffectInstance> sfxList, bool pause)
        {
            foreach (SoundEffectInstance sfx in sfxList)
            {
                // Stopped and disposed instances are skipped, since calling Pause or Resume on a
                // disposed instance throws.
                if (!sfx.IsDisposed && sfx.State != SoundState.Stopped)
                {
                    if (pause) { sfx.Pause(); }
                    else { sfx.Resume(); }
                  
                }
            }
        }

        public static void AddSFXInstance(ref List<SoundEffectInstance> sfxList, SoundEffect sfx)
        {
            AddSFXInstance(ref sfxList, sfx, 1, 0, 0);
        
        }

        public static void AddSFXInstance(ref List<SoundEffectInstance> sfxList, SoundEffect sfx, float vol, float pitch = 0, float pan = 0)
        {
            SoundEffectInstance newSFXInstance = sfx.CreateInstance(); 
            newSFXInstance.Volume = vol;
            newSFXInstance.Pitch = pitch;
            newSFXInstance.Pan = pan;
            newSFXInstance.Play();
            sfxList.Add(newSFXInstance);

            // Cleanup starts at the 51st entry and runs on every add while the count stays above
            // 50.
            if (sfxList.Count > 50)
            {
                BHSFXList.CleanSFXInstanceList(ref sfxList);
            }
        }
	

    }
}
