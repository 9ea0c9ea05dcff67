// Stand-in for the device haptics plug-in (TouchSense): no device here, so an effect only records
// whether it is playing.
public class TouchSenseEffectBundle
{
	public TouchSenseEffectBundle(string bundleName)
	{
	}

	public TouchSenseIVTEffect getEffect(string name)
	{
		return new TouchSenseIVTEffect();
	}
}

public class TouchSenseIVTEffect
{
	public bool isPlaying;

	public void play()
	{
		isPlaying = true;
	}

	public void stop()
	{
		isPlaying = false;
	}
}
