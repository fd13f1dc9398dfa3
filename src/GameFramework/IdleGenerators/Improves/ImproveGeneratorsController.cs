/*
 * Replays and sells improvements. Initialize restores the effect of every improvement already
 * bought. PurchaseImprovement charges soft currency for one currently offered improvement and then
 * applies it.
 */
namespace com.RalleVel.GameFramework.IdleGenerators.Improves
{
    public class ImproveGeneratorsController : Singleton<ImproveGeneratorsController>
    {
        public void Initialize()
        {
            Improve firstImprovement = ImproveGeneratorsProgression.Instance.CurrentImprovements[0];
            Improve lastImprovement = ImproveGeneratorsProgression.Instance.CurrentImprovements[ImproveGeneratorsProgression.Instance.CurrentImprovements.Length - 1];

            // Every global index below the last offered one counts as bought unless it is still
            // offered. Indexes below the first offered one can't be offered, so the inner search
            // is skipped for them. Example: with 3, 5 and 6 offered, indexes 0, 1, 2 and 4 are
            // reapplied.
            for(int i = 0; i < lastImprovement.GlobalIndex; i++)
            {
                bool apply = true;

                if (i >= firstImprovement.GlobalIndex)
                {
                    for(int j = 0; j < ImproveGeneratorsProgression.Instance.CurrentImprovements.Length; j++)
                    {
                        if(i == ImproveGeneratorsProgression.Instance.CurrentImprovements[j].GlobalIndex)
                        {
                            apply = false;
                            break;
                        }
                    }
                }

                if (apply)
                {
                    Improve improve = new Improve(i);
                    // Uses the one-argument overload, which only changes multipliers and leaves
                    // the offered list and its events untouched.
                    ImproveGeneratorsProgression.Instance.ApplyImprovement(improve);
                }
            }
        }

        public bool PurchaseImprovement(int globalIndex)
        {
            int listIndex;
            Improve improve = ImproveGeneratorsProgression.Instance.GetImprovement(globalIndex, out listIndex);
            // Returns false when the index is not offered or the currency is short. On success the
            // currency is deducted before the offered list advances.
            if(improve != null && Economy.EconomyController.Instance.SoftCurrency >= improve.PurchaseCost)
            {
                Economy.EconomyController.Instance.SubtractSoftCurrency(improve.PurchaseCost);
                ImproveGeneratorsProgression.Instance.ApplyImprovement(improve, listIndex);
                return true;
            }
            return false;
        }

        public void Reset()
        {
            ImproveGeneratorsProgression.Instance.Reset();
        }
    }
}
