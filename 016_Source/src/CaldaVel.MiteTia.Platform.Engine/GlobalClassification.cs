/*
 * Holds the classification processor reference read from configuration, together with that
 * processor's "info" configuration block and a caller-set validator flag. LoadConfigData fills
 * ProcessorID and Node from one configuration node. ProcessorID starts as an empty string and
 * IsValidator as false.
 */
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// When creating a custom implementation, implement 
    /// <see cref="IConfigurable"/> opposed to the specific
    /// implementation.
    /// </summary>
    public class GlobalClassification : IConfigurable
    {
        #region Fields 

        private string m_ProcessorID = "";

        private bool m_IsValidator = false;

        #endregion Fields 

        #region Constructors 

        public GlobalClassification()
        {
        }

        #endregion Constructors 

        #region Properties 

        public ConfigurationNode Node
        {
            get;
            set;
        }

        public string ProcessorID 
        { 
            get { return m_ProcessorID; }
            set { m_ProcessorID = value; }
        }

        public bool IsValidator
        {
            get { return m_IsValidator; }
            set { m_IsValidator = value; }
        }

        #endregion Properties 

        #region Methods

        public void LoadConfigData(ConfigurationNode sourceNode)
        {
            // Saved config is in 'processor1','info' block.
            ProcessorID = sourceNode.GetString("processor");
            // Node is the child "info" node of the source. ProcessorID is the string under
            // "processor".
            Node = sourceNode["info", false];
        }

        public void SaveConfigData(ConfigurationNode targetNode)
        {                        
        }        

        #endregion	// Methods        
    }
}
