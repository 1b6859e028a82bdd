namespace Elysium.SlaveNode
{
    //NOTE: This component is used to seperate components to 2 or 3 groups.
    public class Separator : ComponentListItem
    {
        private string Title { get; set; }

        /// <summary>
        /// Title is shown between dashes as a group header.
        /// </summary>
        internal Separator(string title)
        {
            this.Title = title;
        }

        public override string ToString()
        {
            return "----- " + Title + " -----";
        }
    }
}
