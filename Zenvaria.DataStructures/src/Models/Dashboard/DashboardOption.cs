/*
 * Pairs a title with a command to run, and collects such options in a named group that is itself a
 * List of them.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Zenvaria.DataStructures.Models.Dashboard
{
    public class DashboardOption
    {
        public string Title { get; set; }
        public ICommand Command { get; set; }
    }

    public class DashboardOptionGroup : List<DashboardOption>
    {
        public string Name { get; set; }

        public DashboardOptionGroup(string name)
        {
            Name = name;
        }
    }
}
