/*
 * Holds an effect GameObject with a flag marking whether it is in use.
 */
using UnityEngine;

public class EffectObject
{
    public bool inUse;
    public GameObject effect;
}
