/*
 * Holds the result of one use of an artifact by the player: the animation to play, the using time,
 * the button, an ID, a success flag, the usage type and the current step. The two properties
 * classify the use by its usage type.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ArtifactPlayerUsageData
    {
        public string playerAnimation;
        public float usingTime;
        public Artifact.ActivationButton activationButton;
        public int artifactUsingID;
        public bool useSucessfull;
        public ArtifactUsingData.UsageType usageType;
        public int currentUsageStep;

        /// <summary>
        /// Arguments fill useSucessfull, playerAnimation, usingTime, activationButton and
        /// artifactUsingID in that order. Left-out trailing arguments give a PROCESSING use at step
        /// 0.
        /// </summary>
        public ArtifactPlayerUsageData(bool us, string ra, float ut, Artifact.ActivationButton ab, int aui, ArtifactUsingData.UsageType uType = ArtifactUsingData.UsageType.PROCESSING, int cus = 0)
        {
            this.useSucessfull = us;
            this.playerAnimation = ra;
            this.usingTime = ut;
            this.activationButton = ab;
            this.artifactUsingID = aui;
            this.usageType = uType;
            this.currentUsageStep = cus;
        }
        /// <summary>
        /// isProcessingUsing and isStepUsing each test usageType for a single value. For any other
        /// usage type, both are false.
        /// </summary>
        public bool isProcessingUsing
        {
            get
            {
                return usageType == ArtifactUsingData.UsageType.PROCESSING;
            }
        }

        public bool isStepUsing
        {
            get
            {
                return usageType == ArtifactUsingData.UsageType.STEPS;
            }
        }
        
    }
}
