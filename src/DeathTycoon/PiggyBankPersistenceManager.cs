/*
 * Binds the generic persistence manager to the piggy bank module and its save data.
 */
using com.RalleVel.GameFramework.Persistence;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class PiggyBankPersistenceManager : PersistenceManager<PiggyBankModule, PiggyBankSaveData>
    {
    }
}
