using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Xna.Framework;
using RAD_Infinitum;
using Xunit;

namespace RADInfinitum.Tests
{
    /// <summary>
    /// The real game, created once and driven frame by frame on one thread of its own (OpenGL
    /// and SDL answer only the thread that made the window). Tests hand it work with Run.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public RAD_Infinitum_Game Game { get; private set; }

        public GameFixture()
        {
            _thread = new Thread(() =>
            {
                foreach (Action action in _work.GetConsumingEnumerable())
                    action();
            });
            _thread.IsBackground = true;
            _thread.Start();
            Run(() =>
            {
                Game = new RAD_Infinitum_Game();
                Game.RunOneFrame();
            });
        }

        /// <summary>
        /// Runs the action on the game's thread and waits for it; its exception is the test's.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("On the game thread: " + error.Message, error);
        }

        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Run(() => { result = function(); });
            return result;
        }

        /// <summary>
        /// Runs whole game frames (update and draw) on the game's thread.
        /// </summary>
        public void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                    Game.RunOneFrame();
            });
        }

        public void Dispose()
        {
            _work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
