/*
 * Skill, skill category and skinning reward enums, each numbered from 0; for example, Rawhide is
 * 3.
 */
namespace Prinelix
{
	public enum SkillType
	{
		SkinningCrab,
		SkinningBird,
		SkinningBoar,
		SkinningSnake,
		SkinningShark
	}

	public enum SkillCategoryType
	{
		Crafting,
		Farming,
		FireLighting,
		Skinning
	}

	public enum SkinningRewardType
	{
		Small,
		Medium,
		Large,
		Rawhide
	}
}
