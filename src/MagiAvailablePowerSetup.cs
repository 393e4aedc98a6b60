/*
 * Holds a per-power count for each of nine powers. The counts can be read as fields or through the
 * MagiPower enum, which ModifyPower and GetPower each map onto the matching field with one switch.
 */
using UnityEngine;

[System.Serializable]
public class MagiAvailablePowerSetup
{
	/// <summary>
	/// The Range limits apply only to inspector editing; ModifyPower adds without clamping, so a
	/// count can leave 0..10 or go negative.
	/// </summary>
	[Range(0,10)] public int Dash;
	[Range(0,10)] public int Fire;
	[Range(0,10)] public int Bareer;
	[Range(0,10)] public int Jet;
	[Range(0,10)] public int Grenade;
	[Range(0,10)] public int Teleport;
	[Range(0,10)] public int InstantStop;
	[Range(0,10)] public int Demat;
	[Range(0,10)] public int Heavy;
	
	/// <summary>
	/// Copies each count field by field; since they are ints, later changes to the copy leave the
	/// source untouched.
	/// </summary>
	public MagiAvailablePowerSetup(MagiAvailablePowerSetup other)
	{
		Dash = other.Dash;
		Fire = other.Fire;
		Bareer = other.Bareer;
		Jet = other.Jet;
		Grenade = other.Grenade;
		Teleport = other.Teleport;
		InstantStop = other.InstantStop;
		Demat = other.Demat;
		Heavy = other.Heavy;
	}

	public MagiAvailablePowerSetup()
	{

	}

	/// <summary>
	/// None is accepted and changes nothing; an enum value with no case is logged as an error and
	/// ignored.
	/// </summary>
	public void ModifyPower(MagiPower a_power, int a_amount)
	{
        switch (a_power)
		{
			case MagiPower.None: break;
			case MagiPower.Dash: Dash += a_amount; break;
			case MagiPower.Fire: Fire += a_amount; break;
			case MagiPower.Bareer: Bareer += a_amount; break;
			case MagiPower.Jet: Jet += a_amount; break;
			case MagiPower.Grenade: Grenade += a_amount; break;
			case MagiPower.Teleport: Teleport += a_amount; break;
			case MagiPower.InstantStop: InstantStop += a_amount; break;
			case MagiPower.Demat: Demat += a_amount; break;
			case MagiPower.Heavy: Heavy += a_amount; break;
			default: Debug.LogErrorFormat("Unknown power {0}", a_power); break;
        }
    }

	public int GetPower(MagiPower a_power)
	{
        switch (a_power)
		{
			case MagiPower.None: return 0;
			case MagiPower.Dash: return Dash;
			case MagiPower.Fire: return Fire;
			case MagiPower.Bareer: return Bareer;
			case MagiPower.Jet: return Jet;
			case MagiPower.Grenade: return Grenade;
			case MagiPower.Teleport: return Teleport;
			case MagiPower.InstantStop: return InstantStop;
			case MagiPower.Demat: return Demat;
			case MagiPower.Heavy: return Heavy;
			default:
				Debug.LogErrorFormat("Unknown power {0}", a_power);
				return 0;
        }
	}
}
