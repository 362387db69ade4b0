/*
 * Boar variant of DwarfCombat that loads its own death clip after base setup.
 */
using System;
using UnityEngine;

public class BoarCombat : DwarfCombat
{
    protected AudioClip _clipDeath;

    protected override void Start()
    {
        base.Start();
        _clipDeath = Resources.Load("Sounds/boar_death") as AudioClip;
    }

    public override void PlayDeathSound()
    {
        attackAudio.clip = _clipDeath;
        // Random pitch varies each death sound.
        attackAudio.pitch = UnityEngine.Random.Range(0.8f, 1.1f);
        attackAudio.Play();
    }
    
}
