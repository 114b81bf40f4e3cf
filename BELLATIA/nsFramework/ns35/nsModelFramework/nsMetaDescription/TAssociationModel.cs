using System;
using System.Collections.Generic;
using System.Linq;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsMetaDescription;
using nsBELLATIA.nsFramework.ns20.nsModelFramework;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription
{
    /// <summary>
    /// Registry of association nodes grouped by their exact source type. A node must carry a
    /// non-null SourceType to be registered or unregistered.
    /// </summary>
    [Serializable]
    public class TAssociationModel : IAssociationModel
    {
        #region Class Attributes

        /// <summary>
        ///  Variável que representa o ID da associação
        /// </summary>
        private Guid _gID = Guid.NewGuid();

        /// <summary>
        ///  Variável que representa a lista de associações registradas
        /// </summary>
        private Dictionary<Type, List<IAssociationNode>> _dRegisteredAssociationNodes = new Dictionary<Type, List<IAssociationNode>>();

        /// <summary>
        /// Variável que representa a lista de nós filho registrados
        /// </summary>
        private List<INode> _lChildNodes = new List<INode>();

        /// <summary>
        /// Variável que representa a versão do modelo de associação
        /// </summary>
        private Version _vVersion = new Version(1, 0, 0);

        #endregion

        #region Constructors

        public TAssociationModel()
        {
           
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Método responsável por registrar uma associação de modelo
        /// </summary>
        /// <param name="AIAssociationNode">Nó que representa uma associação</param>
        private void RegisterAssociationInternal(IAssociationNode AIAssociationNode)
        {
            #region Validation

            if (AIAssociationNode == null)
            {
                throw new ArgumentNullException("AIAssociationNode");
            }

            Type lTypeSource = AIAssociationNode.SourceType;

            if (lTypeSource == null)
            {
                throw new ArgumentNullException("AIAssociationNode.SourceType");
            }

            #endregion

            #region Registering the Model

            // The key is the exact Type object. A search by a derived type does not find nodes
            // registered for its base type.
            if (!_dRegisteredAssociationNodes.ContainsKey(lTypeSource))
            {
                _dRegisteredAssociationNodes.Add(lTypeSource, new List<IAssociationNode>());
            }

            // There is no duplicate check. A node registered twice is returned twice by
            // SearchAssociationsBySourceType, and a TAssociationCollection built for that type
            // then throws on the repeated name.
            _dRegisteredAssociationNodes[lTypeSource].Add(AIAssociationNode);

            #endregion
        }

        /// <summary>
        /// Método responsável por des-registrar uma associação de modelo
        /// </summary>
        /// <param name="AIAssociationNode">Nó que representa uma associação</param>
        private void UnregisterAssociationInternal(IAssociationNode AIAssociationNode)
        {
            #region Validation

            if (AIAssociationNode == null)
            {
                throw new ArgumentNullException("AIAssociationNode");
            }

            Type lTypeSource = AIAssociationNode.SourceType;

            if (lTypeSource == null)
            {
                throw new ArgumentNullException("AIAssociationNode.SourceType");
            }

            #endregion

            #region UnRegistering the Model

            if (!_dRegisteredAssociationNodes.ContainsKey(lTypeSource))
            {
                // Unregistering a node whose source type was never registered is silently ignored.
                return;
            }

            // List.Remove drops only the first match, so a node registered twice stays listed
            // once. An emptied list stays in the dictionary and yields an empty search result.
            _dRegisteredAssociationNodes[lTypeSource].Remove(AIAssociationNode);

            #endregion
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Método responsável por registrar uma associação de modelo
        /// </summary>
        /// <param name="AIAssociationNode">Nó que representa uma associação</param>
        public void RegisterAssociation(IAssociationNode AIAssociationNode)
        {
            #region Validation

            if (AIAssociationNode == null)
            {
                throw new ArgumentNullException("AIAssociationNode");
            }

            #endregion

            RegisterAssociationInternal(AIAssociationNode);
        }

        /// <summary>
        /// Método responsável por des-registrar uma associação de modelo
        /// </summary>
        /// <param name="AIAssociationNode">Nó que representa uma associação</param>
        public void UnregisterAssociation(IAssociationNode AIAssociationNode)
        {
            #region Validation

            if (AIAssociationNode == null)
            {
                throw new ArgumentNullException("AIAssociationNode");
            }

            #endregion

            UnregisterAssociationInternal(AIAssociationNode);
        }

        /// <summary>
        /// Método responsável por pesquisar uma associação de modelo a partir de um tipo de origem
        /// </summary>
        /// <param name="AISourceType">Tipo de origem das associações</param>
        /// <returns>Array que contém as associações que possuam como o tipo de origem infomado</returns>
        public IAssociationNode[] SearchAssociationsBySourceType(Type AISourceType)
        {
            #region Validation

            if (AISourceType == null)
            {
                throw new ArgumentNullException("AISourceType");
            }

            #endregion

            if (!_dRegisteredAssociationNodes.ContainsKey(AISourceType))
            {
                // An unknown type gives an empty array, never null.
                return new IAssociationNode[0];
            }

            // ToArray copies the list, so callers cannot change the registry through the result.
            return _dRegisteredAssociationNodes[AISourceType].ToArray();
        }

        #endregion
    }
}
