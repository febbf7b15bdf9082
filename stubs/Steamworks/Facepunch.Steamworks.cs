// Stand-in for Facepunch.Steamworks (the legacy Client API): a Steam client with no account data.
// Achievements are kept in memory and a workshop query completes with no items.
using System;
using System.Collections.Generic;
using System.IO;

namespace Facepunch.Steamworks
{
    public static class Config
    {
        // Tells the library it runs inside Unity on the given platform; nothing to set up here.
        public static void ForUnity(string platform)
        {
        }
    }

    public class Client : IDisposable
    {
        public static Client Instance { get; private set; }

        public Achievements Achievements { get; } = new Achievements();
        public Workshop Workshop { get; } = new Workshop();

        // Starts the client and makes it Client.Instance (it replaces any earlier one).
        public Client(uint appId)
        {
            Instance = this;
        }

        // Runs Steam's callbacks: finishes the workshop queries that were started.
        public void Update() => Workshop.CompleteQueries();

        public void Dispose()
        {
            if (Instance == this) Instance = null;
        }
    }

    public class Achievements
    {
        readonly Dictionary<string, Achievement> all = new Dictionary<string, Achievement>();

        // The achievement with this API name; with no account data every name exists, locked until triggered.
        public Achievement Find(string identifier)
        {
            if (!all.TryGetValue(identifier, out Achievement achievement))
                all[identifier] = achievement = new Achievement(identifier);
            return achievement;
        }

        public bool Trigger(string identifier, bool apply = true) => Find(identifier).Trigger(apply);
    }

    public class Achievement
    {
        public string Id { get; }
        public bool State { get; private set; }

        internal Achievement(string id) { Id = id; }

        // Unlocks the achievement.
        public bool Trigger(bool apply = true)
        {
            State = true;
            return true;
        }
    }

    public class Workshop
    {
        readonly List<Query> running = new List<Query>();

        public Query CreateQuery() => new Query(this);

        internal void CompleteQueries()
        {
            foreach (Query query in running.ToArray()) query.Complete();
            running.Clear();
        }

        // A query of workshop items; its result arrives with the next Client.Update.
        public class Query : IDisposable
        {
            readonly Workshop workshop;

            public bool IsRunning { get; private set; }
            public Item[] Items { get; private set; } = new Item[0];

            internal Query(Workshop workshop) { this.workshop = workshop; }

            public void Run()
            {
                IsRunning = true;
                workshop.running.Add(this);
            }

            internal void Complete()
            {
                Items = new Item[0];
                IsRunning = false;
            }

            public void Dispose() => workshop.running.Remove(this);
        }

        // A workshop item (none are ever returned here).
        public class Item
        {
            public bool Installed { get; internal set; }
            public DirectoryInfo Directory { get; internal set; }
        }
    }
}
