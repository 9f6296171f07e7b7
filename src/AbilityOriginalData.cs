/*
 * Serializable ability definition: target side, charges, recharge time, range, per-level effects,
 * shots, accuracy, follow-up effects and visual names, plus a per-level damage lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class AbilityOriginalData
{
	public enum Target
	{
		ally,
		enemy
	}

	public string systemName;

	public Target target;

	public int charges;

	public int rechargeTime;

	public int range;

	public List<BaseEffect> effects;

	public List<int> shots;

	public List<float> accuracy;

	public List<BasePostEffect> postEffects;

	public List<string> visualShotsEffects;

	public List<string> visualTraceEffects;

	public string visualHitEffect;

	public string animationName;

	public string Name => systemName;

	public List<int> GetDamageByLvl(int lvl)
	{
		// Levels index effects from zero, so with three effects lvl 3 or higher gets an empty
		// list.
		if (lvl < effects.Count)
		{
			return effects[lvl].GetDamageValues();
		}
		return new List<int>();
	}
}
