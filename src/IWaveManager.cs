// The scene's wave manager: WaveManager for the levels, EndlessWave for the endless mode.
public interface IWaveManager
{
    void EnemyDied();
}
