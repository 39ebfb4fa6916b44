// Stand-in for UnityEngine.Time: the frame clock. Every frame lasts exactly 1/60 s; real time
// is the same simulated clock, so runs do not depend on the machine's speed.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return EngineLoop.FrameLength; } }
        public static float unscaledDeltaTime { get { return EngineLoop.FrameLength; } }
        public static float time { get { return (float)EngineLoop.s_Time; } }
        public static float realtimeSinceStartup { get { return (float)EngineLoop.s_Time; } }
        public static int frameCount { get { return EngineLoop.s_FrameCount; } }
    }
}
