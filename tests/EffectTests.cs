/*
 * Checks that HelperGlobals.PlayEffect places a particle effect under its target, switches it off
 * when done and reuses the same object on later plays. It also checks that the enemy claw effect
 * fills the mesh of a DynamicMeshRenderer and then destroys itself.
 */
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
	[Fact]
	public void PlayedEffectsArePlacedUnderTheTargetAndPooled()
	{
		Transform target = Go(CharSelect + "HeroContainer/Hero").transform;
		HelperGlobals.Instance.PlayEffect("Prefabs/Particles/HealFX", target);
		Transform effect = target.FindChild("HealFX");
		Assert.True(effect.gameObject.activeSelf);
		Assert.Equal(Constants.DefaultParticlePosition, effect.localPosition);
		// Just past two seconds, the effect must have switched itself off.
		Host.Wait(2.1f);
		Assert.False(effect.gameObject.activeSelf);
		HelperGlobals.Instance.PlayEffect("Prefabs/Particles/HealFX", target, Vector3.one);
		Assert.True(effect.gameObject.activeSelf);
		Assert.Equal(Vector3.one, effect.localPosition);
		// The hero already has two other children, so exactly one extra child means the second
		// play reused the pooled effect.
		Assert.Equal(1, target.childCount - 2);

		// The effect finishes while its target is hidden, and it must still be off and reusable
		// afterwards.
		target.gameObject.SetActive(false);
		Host.Wait(2.1f);
		target.gameObject.SetActive(true);
		Assert.False(effect.gameObject.activeSelf);
		HelperGlobals.Instance.PlayEffect("Prefabs/Particles/HealFX", target);
		Assert.True(effect.gameObject.activeSelf);
		Assert.Equal(1, target.childCount - 2);
	}

	[Fact]
	public void EnemyAttackClawsBuildTheSharedMesh()
	{
		GameObject spawner = Host.Prefab("m_LineSpawner");
		GameObject slash = spawner.transform.FindChild("Slash").gameObject;
		spawner.AddComponent<LineScriptManager>().m_sls = slash;
		slash.AddComponent<Slash_LocationScript>().m_Tintcolor = Color.white;

		// The renderer exists before the claws are spawned, and its mesh is where the claw trails
		// must appear.
		DynamicMeshRenderer renderer = new GameObject("Trails").AddComponent<DynamicMeshRenderer>();
		EnemyAttackFX fx = new GameObject("Claws").AddComponent<EnemyAttackFX>();
		fx.SpawnFX(new Vector3(1, 2, 0));
		Host.Wait(0.1f);
		Mesh mesh = renderer.GetComponent<MeshFilter>().mesh;
		Assert.True(mesh.vertices.Length >= 4);
		// One colour per vertex, and an index count that is a multiple of three, give whole
		// triangles.
		Assert.Equal(mesh.vertices.Length, mesh.colors.Length);
		Assert.Equal(0, mesh.triangles.Length % 3);
		Host.Wait(2);
		// A destroyed Unity object compares as false, so this checks that the effect removed
		// itself.
		Assert.False(fx);
	}
}
