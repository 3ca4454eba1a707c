/*
 * Describes when and how a skill effect triggers: the timing, the detail effect, a comparison of a
 * target parameter against a specified value, and the launch target.
 */
using System;
using UnityEngine;

[Serializable]
public struct LaunchCondition
{
	public E_LaunchTiming			Timing;		// 발동시기
	public E_LaunchDetail			Detail;		// 발동효과
	public int						_DetailTargetID;
	public E_LaunchDetailType		DetailType;	// 수치종류 : 수치 or %
	public E_SkillKind_Target		TargetParameter; //	발동기준
	public E_CompareOperator		CompareOperator;	// 비교
	public int						SpecifiedValue;	// 발동수치
	public E_Skill_Amount			ValueUnit;	// 수치단위
	public E_SkillKind_Target		TargetParamValue;
	public E_LaunchTargetType LaunchTarget;
	public int _LaunchTargetID;

	public void Init()
	{
		Timing = E_LaunchTiming.None;
		Detail = E_LaunchDetail.None;
		_DetailTargetID = 0; 
		DetailType = E_LaunchDetailType.None;
		TargetParameter = E_SkillKind_Target.None;
		CompareOperator = E_CompareOperator.None;
		SpecifiedValue = 0 ;
		// Unlike every other enum here, ValueUnit is reset to Unit, not None. A reset condition
		// therefore still has a value unit.
		ValueUnit = E_Skill_Amount.Unit;
		TargetParamValue = E_SkillKind_Target.None;
		LaunchTarget = E_LaunchTargetType.None;
		_LaunchTargetID = 0;
	}
}
