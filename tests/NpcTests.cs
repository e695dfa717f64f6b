using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// Jobs 8 and 9: NPCs spawned at points of interest that walk to another point.
/// </summary>
public class NpcTests : SceneTest
{
    static NPCAI AddWalker(GameObject npc)
    {
        npc.AddComponent<NavMeshAgent>();
        var walker = npc.AddComponent<NPCAI>();
        walker.pointSource = Make("PointSource");
        return walker;
    }

    [Fact]
    public void GeneratorKeepsCharacterCountNpcsSpawnedAtEveryPoint()
    {
        BakePoints();
        GameObject generator = Make("Generator");
        // The generator stays inactive until its fields are set, so its startup sees
        // characterCount and pointHolders.
        generator.SetActive(false);
        GameObject template = Make("NPC", Make("NPCPrefabs", generator));
        // GetComponentsInChildren below skips the inactive template, so only spawned NPCs are
        // counted.
        template.SetActive(false);
        AddWalker(template);
        var npcGenerator = generator.AddComponent<NPCGenerator>();
        npcGenerator.characterCount = 5;
        npcGenerator.pointHolders = Make("pointHolders");
        generator.SetActive(true);

        var alive = new List<int>();
        var spawnedAtLastPoint = false;
        for (int frame = 0; frame < 40; frame++)
        {
            PlayerLoop.Run(1);
            var npcs = generator.GetComponentsInChildren<NPCAI>();
            alive.Add(npcs.Length);
            // The baked points sit at x = 0 and x = 5, so x > 4 means a spawn at the second point.
            spawnedAtLastPoint |= npcs.Any(npc => npc.transform.position.x > 4);
            Assert.All(npcs, npc => Assert.Same(npcGenerator.pointHolders.transform, npc.pointHolder.transform.parent));
        }

        Assert.Equal(5, alive.Max());
        Assert.True(spawnedAtLastPoint);
    }

    [Fact]
    public void NpcWalksToARandomPointAndIsDestroyedThere()
    {
        BakePoints();
        var walkers = Enumerable.Range(0, 20).Select(i =>
        {
            NPCAI walker = AddWalker(Make("NPC"));
            walker.pointHolder = Make("pointHolder");
            return walker;
        }).ToArray();

        PlayerLoop.Run(2);
        // Destroyed objects compare false; this keeps the walkers still alive after two frames.
        var walking = walkers.Where(walker => walker).ToArray();
        Assert.NotEmpty(walking);
        // Each walker's destination is the first child of its pointHolder, here the point at x =
        // 5.
        Assert.All(walking, walker => Assert.Equal(5, walker.pointHolder.transform.GetChild(0).position.x));
        Assert.All(walking, walker => Assert.True(walker.transform.position.x > 0));

        PlayerLoop.Run(100);
        Assert.All(walkers, walker => Assert.False(walker));
    }
}
