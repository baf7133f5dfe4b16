/*
 * Declares a member-less class with no base type, so it adds no behavior.
 */
using DBZUtils;
using EntityStates;

namespace ZBroly.SkillStates
{
	internal class GreenSuperExplosiveWave
	{
	}
}
