/*
 * Singleton holding a public list of Piscus_Creature instances, plus a type enum that includes an
 * ALL entry.
 */
using Prinelix;
using System.Collections.Generic;
using UnityEngine;

public class PiscusInspectionManager : Singleton<PiscusInspectionManager>
{
    public enum PiscusType
    {
        ALL,
        SHARK_TIGER,
        SHARK_WHITE,
        SHARK_REEF,
        MARLIN
    }

    public List<Piscus_Creature> piscuses = new List<Piscus_Creature>();
}
