/*
 * At start, tells SeaManager that one more coin exists. When the player gets near, reports the
 * coin as collected.
 */
using UnityEngine;

public class Coin : TriggerWhenPlayerNear
{
    protected override void Start()
    {
        base.Start();
        SeaManager.instance.AddCoin();
    }

    protected override void Triggered()
    {
        base.Triggered();
        SeaManager.instance.CollectCoin();
    }
}
