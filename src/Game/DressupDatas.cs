using System.Collections.Generic;

namespace Game
{
    /// <summary>The Dressup categories, in button order; each names its item category of the dress config.</summary>
    public class DressupDatas
    {
        public List<ComBtnData> allDuCategoryDataList = new List<ComBtnData>();

        public DressupDatas()
        {
            foreach (string pCategory in new string[] { "suit", "bag", "hat", "shoes", "glasses" })
                allDuCategoryDataList.Add(new ComBtnData { groupName = "Dressup", buttonName = pCategory });
        }
    }
}
