/*
 * Accumulates frame time while started and not paused, and Tick reports each time a fixed delay
 * has passed. The elapsed total can be read raw or formatted as a clock string.
 */
using UnityEngine;

public class Timing
{
    private float time;
    private float lastTime;

    private float delay;

    private bool pause;
    private bool start;

    public Timing(float delay)
    {
        this.delay = delay;

        time = 0;
        pause = false;
        start = false;
    }

    public bool Tick()
    {
        if(pause != true && start == true)
        {
            time += Time.deltaTime;

            if (time - lastTime >= delay)
            {
                // Overshoot is dropped: with delay 1 and 0.6-second frames, Tick returns true at
                // 1.2 and 2.4, not at 1.0 and 2.0.
                lastTime = time;

                return true;
            }
        }

        return false;
    }

    public void Start()
    {
        start = true;
    }

    public void Stop()
    {
        // Stops accumulating but keeps the elapsed time; only Reset clears it.
        start = false;
    }

    public void Pause()
    {
        // Toggles, so a second call resumes.
        pause = !pause;
    }

    public void Reset()
    {
        time = 0;
        lastTime = 0;

        start = false;
        pause = false;
    }

    public float GetTime()
    {
        return time;
    }

    public string Format()
    {
        int t = (int)time;

        int h = t / 3600;
        // For 3725 seconds this gives h=1, m=2, s=5 and "1:02:05"; under an hour, 125 seconds
        // gives "2:05".
        int m = t / 60 % 60;
        int s = t % 60;

        if(h == 0)
            return m + ":" + s.ToString("00");
        else
            return h + ":" + m.ToString("00") + ":" + s.ToString("00");
    }

    public void SetTime(float time)
    {
        this.time = time;
    }

    public override string ToString()
    {
        return time.ToString();
    }
}
