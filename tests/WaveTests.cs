/*
 * Unit tests that run wave XML through WaveProperties.FromXML and check the parsed fields and the
 * returned success flag.
 */
using System.Xml.Linq;
using Xunit;

public class WaveTests
{
    /// <summary>
    /// Uses a new WaveProperties on each call, so no state carries between tests.
    /// </summary>
    static WaveProperties Parse(string xml, out bool ok)
    {
        WaveProperties wave = new WaveProperties();
        ok = wave.FromXML(XDocument.Parse(xml));
        return wave;
    }

    [Fact]
    public void FromXmlReadsFlagsAndRangesAndFallsBackToDefaults()
    {
        bool ok;
        // The test expects two difficulty entries from this text, "Yes" to leave exclusive false
        // while "y" sets mandatory, and "oops" to leave probability at 1.
        WaveProperties wave = Parse("<wave><difficulty>1:3,5,x</difficulty><exclusive>Yes</exclusive><mandatory>y</mandatory>" +
                                    "<onenemycap>wait</onenemycap><probability>oops</probability></wave>", out ok);
        Assert.True(ok);
        Assert.Equal(2, wave.m_difficulty.Count);
        Assert.Equal(1f, wave.m_probability);
        Assert.False(wave.m_exclusive);
        Assert.True(wave.m_is_mandatory);
        Assert.Equal(ON_WAVE_ENEMY_CAP.WAIT, wave.m_on_enemy_cap);
        // No element in the input sets these, so they are expected to keep their defaults.
        Assert.Equal(int.MaxValue, wave.m_enemy_cap);
        Assert.Equal(-1, wave.m_waveId);
        Assert.False(wave.m_ufo_enabled);
    }

    [Fact]
    public void FromXmlRejectsAWaveWithoutDifficulty()
    {
        bool ok;
        Parse("<wave><probability>0.5</probability></wave>", out ok);
        Assert.False(ok);
    }
}
