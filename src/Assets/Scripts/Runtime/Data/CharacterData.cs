/*
 * Holds a character's HP, score and combo, raising a change event on each write so listeners can
 * refresh; AddCombo also tracks the highest combo reached.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterData
{
    #region Value
    public int maxHp;
    [SerializeField] private int hp;
    [SerializeField] private int score;
    [SerializeField] private int combo;
    [SerializeField] private int maxCombo;
    #endregion

    #region Event
    public Action<int> OnHpChanged;
    public Action<int> OnScoreChanged;
    public Action<int> OnComboChanged;
    #endregion

    #region Property
    public int Hp
    {
        get => hp;
        set
        {
            // Clamped to 0..maxHp, so maxHp must be set first. The event fires even when the value
            // is unchanged.
            hp = Mathf.Clamp( value , 0 , maxHp );
            OnHpChanged?.Invoke( hp );
        }
    }

    public int Score
    {
        get => score;
        set
        {
            score = value;
            OnScoreChanged?.Invoke( score );
        }
    }

    public int Combo
    {
        get => combo;
        set
        {
            combo = value;
            OnComboChanged?.Invoke( combo );
        }
    }

    /// <summary>
    /// Raises no event, and setting Combo directly does not update it; only AddCombo raises the
    /// peak.
    /// </summary>
    public int MaxCombo
    {
        get => maxCombo;
        set
        {
            maxCombo = value;
        }
    }
    #endregion

    public void SetUp()
    {
        // maxHp is assigned before Hp so the clamp uses 100.
        maxHp = 100;
        Hp = maxHp;
        Score = 0;
        Combo = 0;
        MaxCombo = 0;
    }

    public void AddHp( int value )
    {
        // Example: hp 95 plus 10 with maxHp 100 gives 100, and a large negative value stops at 0.
        hp = Mathf.Clamp( hp + value , 0 , maxHp );
        OnHpChanged?.Invoke( hp );
    }

    public void AddScore(int value)
    {
        score += value;
        OnScoreChanged?.Invoke( score );
    }

    /// <summary>
    /// Example: with combo 4 and maxCombo 4, AddCombo(1) makes both 5.
    /// </summary>
    public void AddCombo(int value)
    {
        combo += value;
        if (maxCombo < combo)
            maxCombo = combo;

        OnComboChanged?.Invoke( combo );
    }
}
