using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using WorldBuilder.Core;

namespace WorldBuilder.Nodes
{
    // Holds the location's logic file; the code has no node types, so nothing in it runs yet.
    public class LogicRunner : MonoBehaviour
    {
        private JToken m_Logic;
        private bool m_RunTree;

        public void LoadLogicFileLocal(string path, DeserializationReferenceProvider referenceProvider)
        {
            try
            {
                m_Logic = JToken.Parse(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Debug.LogError("Couldn't load logic file " + path + ": " + e.Message);
            }
        }

        public void SetRunTree(bool runTree)
        {
            m_RunTree = runTree;
        }
    }
}
