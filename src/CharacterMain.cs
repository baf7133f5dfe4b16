using DBZUtils;
using RoR2;
using UnityEngine;
using EntityStates;
using BepInEx;
using RoR2.Skills;
using RoR2.Projectile;
using R2API;
using R2API.Networking.Interfaces;

namespace ZBroly
{ 
	internal class CharacterMain : DBZCharacterMain
    {
    }

	internal class Secondary : QuickEventProjectileState
	{
	}

	/// <summary>
	/// Wind-up state of the special; once the base beam state finishes, it hands control to
	/// SpecialFire.
	/// </summary>
	internal class Special : AnimEventBeam
	{
		protected override void SetNextState()
		{
			// Without this transition the wind-up would end without ever firing the beam.
			outer.SetNextState(new SpecialFire());
		}

		/// <summary>
		/// Raising the minimum to Skill keeps requests below that priority from cutting the wind-up
		/// short.
		/// </summary>
		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}

	internal class SpecialFire : AnimEventBeamFire
    {
		/// <summary>
		/// This is the only place the green colour is chosen; everything else about the beam comes
		/// from the base class.
		/// </summary>
		protected override void SetBeamVFX()
		{
			beamVFX = DBZUtils.Prefabs.beamFXGreen;
		}
		/// <summary>
		/// Matches the wind-up's priority so the fire phase cannot be interrupted any more easily
		/// than the charge.
		/// </summary>
		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}
	
	/// <summary>
	/// Each ID must equal the event ID in the loaded Wwise soundbank, or posting it plays nothing.
	/// </summary>
	internal class Sounds
    {
        // Sound Events
        public static readonly uint Play_DBZ_Broly_BM_PROJ_FIRE = 138774938;
        
        // Wwise Sound Event: DBZ_Broly_Skill
        public static readonly uint Play_DBZ_Broly_Skill = 719813295;
        
        // Wwise Sound Event: DBZ_Broly_Kill
        public static readonly uint Play_DBZ_Broly_Kill = 849892544;

        // Wwise Sound Event: DBZ_Broly_HeavyDMGGrunt
        public static readonly uint Play_DBZ_Broly_HeavyDMGGrunt = 900023071;

        // Wwise Sound Event: DBZ_Broly_GR_START
        public static readonly uint Play_DBZ_Broly_GR_START = 994274522;

        // Wwise Sound Event: DBZ_Broly_Death
        public static readonly uint Play_DBZ_Broly_Death = 1131012950;

        // Wwise Sound Event: DBZ_Broly_LightDMGGrunt
        public static readonly uint Play_DBZ_Broly_LightDMGGrunt = 1316871422;

        // Wwise Sound Event: DBZ_Broly_BM_PROJ_HIT
        public static readonly uint Play_DBZ_Broly_BM_PROJ_HIT = 1628223241;

        public static readonly uint Play_DBZ_Broly_BM_Fire = 1649943162;

        // Wwise Sound Event: DBZ_Broly_ATKGrunt
        public static readonly uint Play_DBZ_Broly_ATKGrunt = 1678111780;

        // Wwise Sound Event: DBZ_Broly_Powerup
        public static readonly uint Play_DBZ_Broly_Powerup = 2410957748;

        // Wwise Sound Event: DBZ_Broly_GR_FIRE
        public static readonly uint Play_DBZ_Broly_GR_FIRE = 2582106326;

        // Wwise Sound Event: DBZ_Broly_BossKill
        public static readonly uint Play_DBZ_Broly_BossKill = 2993290007;

        // Wwise Sound Event: DBZ_Broly_Intro
        public static readonly uint Play_DBZ_Broly_Intro = 3306289462;

        // Wwise Sound Event: DBZ_Broly_Passive
        public static readonly uint Play_DBZ_Broly_Passive = 3399426583;

        // Wwise Sound Event: DBZ_Broly_FinalBossEncounter
        public static readonly uint Play_DBZ_Broly_FinalBossEncounter = 3474272650;

        // Wwise Sound Event: DBZ_Broly_BM_START
        public static readonly uint Play_DBZ_Broly_BM_START = 3940999334;

    }

}
