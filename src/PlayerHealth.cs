/*
 * Tracks the player's health with a regeneration delay: damage resets a timer, and once it exceeds
 * regenWaitTime health refills at regenPerSecond up to maxHealth. Health at or below zero, from
 * damage or from a loaded save, marks the player dead and reports it to GameManager.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public float maxHealth = 100;

    public struct HealthData
    {
        public float currentHealth;
        public float timeSinceDamage;
    }

    public HealthData dataForSave
    {
        get
        {
            return new HealthData
            {
                currentHealth = currentHealth,
                timeSinceDamage = timeSinceLastDamage
            };
        }
        set
        {
            currentHealth = value.currentHealth;
            timeSinceLastDamage = value.timeSinceDamage;
            // A save holding zero or less health reports the death as soon as it is loaded.
            if (currentHealth <= 0)
            {
                dead = true;
                GameManager.instance.PlayerDied();
            }
        }
    }

    private float currentHealth;
    private bool dead;

    private float timeSinceLastDamage = 0;

    public float regenWaitTime;
    public float regenPerSecond;

    void Awake()
    {
        currentHealth = maxHealth;
    }

    public void Update()
    {
        timeSinceLastDamage += Time.deltaTime;
        if (timeSinceLastDamage > regenWaitTime)
        {
            currentHealth += regenPerSecond * Time.deltaTime;
            if (currentHealth > maxHealth)
            {
                currentHealth = maxHealth;
            }

            if (PlayerCanvas.instance)
            {
                // The canvas receives the missing fraction of health; e.g. 75 of 100 sends 0.25.
                PlayerCanvas.instance.SetHealthValueForHurtSprite(1f - (currentHealth / maxHealth));
            }
        }
    }

    public void TakeDamage(float amount)
    {
        // Once dead, further damage is ignored entirely, including the timer reset and the voice
        // line.
        if (dead)
        {
            return;
        }

        timeSinceLastDamage = 0;
        currentHealth -= amount;
        DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "TakeDamage"));

        if (PlayerCanvas.instance)
        {
            PlayerCanvas.instance.SetHealthValueForHurtSprite(1f - (currentHealth / maxHealth));
        }

        if (currentHealth <= 0)
        {
            dead = true;
            GameManager.instance.PlayerDied();
        }
    }

    public void AddHealth(float amount)
    {
        currentHealth += amount;
        // Clamped to maxHealth; e.g. 90 plus 25 gives 100.
        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }
    }
}
