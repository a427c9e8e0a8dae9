/*
 * Builds a ConfigData from a dictionary keyed by "Category/Selection/Property" text and reads one
 * value back as a double. It then deletes a property and prints the data as an indented tree. Next
 * it fills a second, change-tracking ConfigData with one delete and one new value, merges that
 * into the first, and prints the result. Last, it round-trips a ConfigChange through Json.NET.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Renlerio.CalcEngine.Data;

namespace Renlerio.CalcEngine.Example
{
    /// <summary>
    /// Uses the library as a caller would: builds configuration data, reads, deletes, merges and
    /// serializes a change.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var data = new ConfigData().SetProperties(new Dictionary<string, object>
            {
                ["Doors/1/Width"] = 80.0,
                ["Doors/1/Color"] = "Oak",
                ["Doors/2/Width"] = 90.0,
                ["Doors/2/Glazed"] = true,
            });

            var width = data.GetProperty<double>(new SelectionPath("Doors/2/Width"));
            Console.WriteLine($"Doors/2/Width = {width}");

            // This data does not track changes, so the property is removed outright; Doors/2 keeps
            // its Width, so the selection survives.
            data.DeleteProperty(new SelectionPath("Doors/2/Glazed"));

            Console.WriteLine("Before the merge:");
            Console.WriteLine(data.ToDebugString());

            // With tracking on, DeleteProperty leaves a pending-delete marker instead of nothing,
            // and that marker is what Merge carries over as a deletion.
            var changes = new ConfigData(trackChanges: true);
            changes.DeleteProperty(new SelectionPath("Doors/1/Color"));
            changes.SetProperty(new SelectionPath("Doors/2/Width"), 95.0);
            // The out list of deleted selections is discarded; affected holds the paths whose
            // values the merge changed.
            var affected = data.Merge(changes, out _);

            Console.WriteLine($"After the merge ({affected.Count} properties changed):");
            Console.WriteLine(data.ToDebugString());

            var json = JsonConvert.SerializeObject(new ConfigChange("Doors/2/Width", 100.0));
            var change = JsonConvert.DeserializeObject<ConfigChange>(json);
            Console.WriteLine($"{json} reads back as {change.SelectionPath} = {change.Value}");
        }
    }
}
