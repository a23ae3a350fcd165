/*
 * Serializable map from animation name to its per-transform vector settings.
 */
using System;

[Serializable]
public class PetEventAniNameTransformDictionary : SerializableDictionary<PetEventAnimationName, PetEventAniTransformDictionary>
{
}
