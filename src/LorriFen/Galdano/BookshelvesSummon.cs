/*
 * Summons two entities at word positions named by the level's LevelWitterBoss component, instead
 * of at the random positions its base class picks. Each entity is placed 1000 units above and 50
 * units forward of its word, parented to that word, and pushes the player aside if the player
 * stands within its width.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class BookshelvesSummon : IcebergSummon
    {
        public BookshelvesSummon()
            : base()
        {

        }


        protected override void invokeDelayed()
        {
            // Entity 0 goes to the first bookshelf word and entity 1 to the second. This override
            // does not use the base class's limit of three invokes.
            initializeSummonEntity(0, _wordReferences[_word.level.GetComponent<LevelWitterBoss>().posFirstBookshelves].transform);
            initializeSummonEntity(1, _wordReferences[_word.level.GetComponent<LevelWitterBoss>().posSecondBookshelves].transform);

        }
        protected override void initializeSummonEntity(int entityIndex, Transform parent)
        {
            // A fixed offset replaces the playerSetup-based offset that the base class uses.
            Vector3 spawnPosition = parent.position + new Vector3(0, 1000, 50.0f);

            _summonEntitiesData[entityIndex].entity.ToAutonomousEntity().initialize(spawnPosition, string.Empty);
            _summonEntitiesData[entityIndex].entity.transform.parent = parent;
            movePlayerInIceberg(_summonEntitiesData[entityIndex].entity.transform);
        }

     

    }
}
