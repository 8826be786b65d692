/*
 * Runs a pool of sprite particles and a background worker thread that executes queued actions.
 * AddParticles fills the particle list by reusing finished slots, Update advances the live
 * particles and Draw renders every slot; all three lock the list, because AddParticles can also
 * run from an action on the worker thread. AddAction queues work and signals the AutoResetEvent,
 * and the worker drains the queue on each wake until Dispose sets the flag and wakes it once more.
 * Each BHEffect moves by its speed, adds gravity to that speed, shrinks a little at random, and
 * marks itself done when its time runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary.Helpers;

namespace BattleHighSB
{
    public class BHEffectSystem
    {

        /// <summary>
        /// Slots are never removed during play. A finished particle stays in the list until
        /// AddParticles reinitializes it, so the list only grows.
        /// </summary>
        List<BHEffect> ParticleList = new List<BHEffect>(0);
        Thread _thread;
        ThreadStart _threadStart;
        /// <summary>
        /// AddAction and Dispose set this event. Each WaitOne in the worker returns once per
        /// signal, and the event resets itself.
        /// </summary>
        AutoResetEvent A_R_E;

        private List<Action> actionList;

        bool isDisposed;

        /// <summary>
        /// This is replaced each time a BHEffectSystem is constructed. Projectiles read it when
        /// they pick particle values.
        /// </summary>
        public static HelperRandom random;

        public BHEffectSystem()
        {
            isDisposed = false;
            random = new HelperRandom();
            A_R_E = new AutoResetEvent(false);
            actionList = new List<Action>();
            _threadStart = new ThreadStart(DoWork);
            _thread = new Thread(_threadStart);
            // The thread starts last, after every field it reads has been assigned.
            _thread.Start();
        }

        /// <summary>
        /// The worker checks isDisposed only after it drains the queue, so actions already queued
        /// still run before the thread ends.
        /// </summary>
        public void Dispose()
        {
            ParticleList.RemoveRange(0, ParticleList.Count);
            ParticleList = null;
            isDisposed = true;
            A_R_E.Set();
        }

        /// <summary>
        /// Several calls before the worker wakes still need only one wake, since the worker drains
        /// the whole list each time. The list is locked, as the worker takes from it meanwhile.
        /// </summary>
        public void AddAction(Action action)
        {
            lock (actionList)
                actionList.Add(action);
            A_R_E.Set();
        }

        /// <summary>
        /// The worker loop sleeps until signalled, runs every queued action in order, and exits
        /// only if isDisposed is true after a drain.
        /// </summary>
        private void DoWork()
        {
            do
            {
                A_R_E.WaitOne();

                while (actionList.Count > 0)
                {
                    // Runs the action before removing it, so the list is not empty while it still
                    // runs; the lock is held only to read and remove, not while it runs.
                    Action next;
                    lock (actionList)
                        next = actionList[0];
                    next();
                    lock (actionList)
                        actionList.Remove(actionList[0]);
                }
                
            }
            while (!isDisposed);
        }

        /// <summary>
        /// Index i walks the pool from slot 0. A slot past the end gets a new BHEffect, a done slot
        /// is reinitialized, and a live slot is skipped by raising number so the loop looks one
        /// slot further. For example, with number 1, live slots 0 and 1 and a done slot 2, number
        /// goes 1→2→3 and slot 2 is reused.
        /// </summary>
        public void AddParticles(int number, Texture2D tex, float time, Vector2 position, Vector2 speed,
                                 Vector2 gravity, Color color, Vector2 scale, float rotation)
        {
            lock (ParticleList)
            for (int i = 0; i < number; i++)
            {
                if (ParticleList.Count <= i)
                {
                    ParticleList.Add(new BHEffect(tex, time, position, speed, gravity, color, scale, rotation));
                }
                else if (ParticleList[i].done)
                {
                    ParticleList[i].init(tex, time, position, speed, gravity, color, scale, rotation);
                }
                else
                {
                    number++;
                    // Skipping live slots stops once the target passes 999, so a pool crowded with
                    // live particles cannot make the search run on.
                    if (number > 999)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Done slots are drawn too. Their alpha was set to 0 when their time ran out.
        /// </summary>
        public void Draw(ref SpriteBatch sb)
        {
            lock (ParticleList)
            for (int i = 0; i < ParticleList.Count; i++)
                ParticleList[i].Draw(ref sb);
        }

        public void Update(ref float elapsedSeconds)
        {
            lock (ParticleList)
            for (int i = ParticleList.Count - 1; i >= 0; i--)
            {
                if (!ParticleList[i].done)
                {
                    // Done particles are skipped here. They keep their state until AddParticles
                    // reuses them.
                    ParticleList[i].Update(ref elapsedSeconds);
                }
            }
        }
    }

    /// <summary>
    /// A single particle. Its lifetime counts down in seconds, but it moves a fixed step per
    /// update.
    /// </summary>
    public class BHEffect
    {
        float startTime;
        public float time;

        public Texture2D tex;

        public Vector2 position;

        public Color color;
        public Vector2 origin;
        public Vector2 scale;

        public Texture2D texture;

        public Vector2 speed;
        public Vector2 gravity;

        public float rotation;

        public bool done;

        public byte alpha
        {
            get { return color.A; }
            set { color.A = value; }
        } 

        public BHEffect(Texture2D tex, float time, Vector2 position, Vector2 speed,
                        Vector2 gravity, Color color, Vector2 scale, float rotation)
        {
            init(tex, time, position, speed, gravity, color, scale, rotation);
        }

        /// <summary>
        /// The constructor and the pool reuse in AddParticles both call this, so every field a
        /// particle needs is reset here.
        /// </summary>
        public void init(Texture2D tex, float time, Vector2 position, Vector2 speed,
                         Vector2 gravity, Color color, Vector2 scale, float rotation)
        {
            this.tex = tex;
            this.startTime = time;
            this.time = this.startTime;

            this.position = position;

            this.color = color;
            this.scale = scale;

            // The origin is the texture's centre, so rotation and scale act about the middle of
            // the sprite.
            this.origin = new Vector2(tex.Width * .5f, tex.Height * .5f);
            this.rotation = rotation;

            // This overwrites the rotation argument with the heading of speed, so the sprite
            // points along its first motion. For example, a speed of (0, 1) gives π/2.
            this.rotation = (float)(Math.Atan2(speed.Y, speed.X));
            
            this.speed = speed;
            this.gravity = gravity;

            done = false;
        }
        /// <summary>
        /// Class specific updating to allow for custom actions.
        /// </summary>
        public virtual void Update(ref float elapsedSeconds)
        {
            if (done) return;
            

            time -= elapsedSeconds;

            // Speed and gravity are applied once per call and are not scaled by elapsedSeconds.
            // Only the lifetime uses elapsed time.
            position += speed;
            speed += gravity;

            // Each axis shrinks on its own by a random factor from .9 to .999 on every update.
            scale.X *= BHRoot.random.RandFloat(.9f, .999f);
            scale.Y *= BHRoot.random.RandFloat(.9f, .999f);

            // At expiry the alpha is zeroed and done is set, which frees the slot for reuse.
            if (time <= 0)
            {
                color.A = 0;
                done = true;
            }
        }
        /// <summary>
        /// Class specific drawing to allow for custom actions.
        /// </summary>
        /// <param name="sb">Sprite Batch</param>
        public virtual void Draw(ref SpriteBatch sb)
        {
            sb.Draw(tex, 
                    position,
                    null,
                    color,
                    rotation,
                    origin,
                    scale,
                    SpriteEffects.None,
                    0f);
        }
    }
}
