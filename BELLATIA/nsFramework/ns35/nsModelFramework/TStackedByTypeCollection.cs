using System;
using System.Collections.Generic;
using System.Collections;


namespace nsBELLATIA.nsFramework.ns35.nsModelFramework
{
    /// <summary>
    /// This class presents properties and functions for handling a collection based by Elements types
    /// </summary>
    [Serializable]
    public class TStackedByTypeCollection<TypeBase> where TypeBase: class
    {
        // MEMBERS
        private Dictionary<Type, Object> _dKeyedElementLists;
        /// <summary>
        /// _hAll holds each element once, as both key and value, and backs Count and Contains.
        /// _dKeyedElementLists maps each type to a List of that exact type, so one element sits in
        /// several lists.
        /// </summary>
        private Hashtable _hAll;

        // CONSTRUCTOR
        /// <summary>
        /// Constructor for TStackedByTypeCollection
        /// </summary>
        public TStackedByTypeCollection()
        {
            _dKeyedElementLists = new Dictionary<Type, object>();
            _hAll = new Hashtable();
        }

        // PROPERTIES
        /// <summary>
        /// Gets the number of elements into the collection
        /// </summary>
        public int Count
        {
            get
            {
                return _hAll.Count;
            }
        }

        // METHODS
        /// <summary>
        /// Add an element (Node of the tree) to the collection
        /// </summary>
        /// <param name="AIElement">Element to be added into the collection</param>
        public void Add(TypeBase AIElement)
        {
            if(AIElement == null)
                throw new ArgumentNullException("AIElement");

            // Duplicates are ignored. Equality follows the element's Equals and GetHashCode, so
            // two equal objects count as one.
            if(_hAll.Contains(AIElement))
                return;

            // The element is listed under every interface it implements that is assignable to
            // TypeBase.
            AddInterfaces(AIElement);


            Type tTypeOfNode = AIElement.GetType();

            if(!tTypeOfNode.IsInterface)
                AddInternal(tTypeOfNode, AIElement);

            // The element is recorded here only after all its type lists are filled.
            _hAll.Add(AIElement, AIElement);
        }

        /// <summary>
        /// Return all elements into the collection
        /// </summary>
        /// <returns>The elements into the collection</returns>
        public TypeBase[] GetElements()
        {
            // Every added element is also listed under TypeBase itself, through its interfaces or
            // its base-type chain, so this key returns all of them.
            return GetElementsInternal<TypeBase>(typeof(TypeBase));
        }

        /// <summary>
        /// Returns all elements of a given type into the collection
        /// </summary>
        /// <param name="AITypeElement">Type of Element to be returned</param>
        /// <returns>The elements into the collection for the given type</returns>
        public TypeBase[] GetElementsByType(Type AITypeElement)
        {
            // Any type assignable to TypeBase is accepted. Only elements stored under that exact
            // key are returned, or an empty array if there are none.
            return GetElementsInternal<TypeBase>(AITypeElement, false);
        }

        /// <summary>
        /// Returns all elements into the collection
        /// </summary>
        /// <typeparam name="TypeElement">Elements type</typeparam>
        /// <returns>All elements into the collection</returns>
        public TypeElement[] GetElementsGeneric<TypeElement>() where TypeElement: TypeBase
        {
            return GetElementsInternal<TypeElement>(typeof(TypeElement));
        }

        /// <summary>
        /// Return all elements of an especific type into the collection
        /// </summary>
        /// <typeparam name="TypeElement">Element type subscripted upon pottential collection</typeparam>
        /// <param name="AITypeElement">Element type effectively to be returned</param>
        /// <returns>All elements of the type into the collection</returns>
        public TypeElement[] GetElementsByTypeGeneric<TypeElement>(Type AITypeElement) where TypeElement: TypeBase
        {
            // TypeElement and AITypeElement must be the same type; otherwise an ArgumentException
            // is thrown.
            return GetElementsInternal<TypeElement>(AITypeElement, true);
        }

        /// <summary>
        /// Removes an element from the collection
        /// </summary>
        /// <param name="AIElement">Element to be removed</param>
        public void Remove(TypeBase AIElement)
        {
            if(AIElement == null)
                throw new ArgumentNullException("AIElement");

            // Add puts an element into each list at most once, so one Remove per list clears it.
            // Lists left empty stay in the dictionary.
            foreach(KeyValuePair<Type, Object> lTemp in _dKeyedElementLists)																					
            {
                IList tList = (IList)lTemp.Value;
                tList.Remove(AIElement);
            }

            _hAll.Remove(AIElement);
        }

        /// <summary>
        /// Checks if an especific element is into the collection
        /// </summary>
        /// <param name="AIElement">Element to be checked</param>
        /// <returns>true if the element is into the collection</returns>
        public bool Contains(TypeBase AIElement)
        {
            if(AIElement == null)
                throw new ArgumentNullException("AIElement");

            return _hAll.Contains(AIElement);
        }

        /// <summary>
        /// Clear all elements from the collection
        /// </summary>
        public void Clear()
        {
            _hAll.Clear();
            _dKeyedElementLists.Clear();
        }

        // STRING REPRESENTATION FOR DEBUG PURPOSE
        /// <summary>
        /// Build a string that represents all elements into the collection for debug purpose
        /// </summary>
        /// <returns>A string representation for all elements into the collection</returns>
        public override string ToString()
        {
            System.Text.StringBuilder tStringBuilder = new System.Text.StringBuilder();

            tStringBuilder.AppendLine("Count: " + _hAll.Count);

            foreach(object tObj in _hAll.Keys)
            {
                tStringBuilder.AppendLine(tObj.ToString());
            }

            return tStringBuilder.ToString();
        }

        /// <summary>
        /// Adds into the collection all interfaces implemented by the Element
        /// </summary>
        /// <param name="AINode">Element containing interfaces to be added</param>
        private void AddInterfaces(TypeBase AINode)
        {
            Type[] tIntefaces = AINode.GetType().GetInterfaces();

            foreach(Type tType in tIntefaces)
            {
                if(typeof(TypeBase).IsAssignableFrom(tType))
                {
                    AddToList(tType, AINode);
                }
            }
        }

        /// <summary>
        /// Adds an Element with its type to the collection
        /// </summary>
        /// <param name="AITypeNode">Element type to be added</param>
        /// <param name="AINode">Element to be added</param>
        private void AddInternal(Type AITypeNode, TypeBase AINode)
        {
            if(AITypeNode == null)
                throw new ArgumentNullException("AITypeNode");

            if(AINode == null)
                throw new ArgumentNullException("AINode");

            try
            {
                // Returning here ends the walk up the base chain, since no base above this type is
                // assignable to TypeBase either.
                if(!typeof(TypeBase).IsAssignableFrom(AITypeNode))
                    return;

                AddToList(AITypeNode, AINode);
            }
            catch(Exception e)
            {
                throw new InvalidOperationException(string.Format(TStackedByTypeCollectionRES.Exception_NodeCouldNotAdded, e, AINode.GetType().Name, _dKeyedElementLists[AITypeNode].GetType().Name), e);
            }

            if(AITypeNode.BaseType == null)
                return;

            // Example: with C : B : A and TypeBase A, the element is listed under C, B and A.
            AddInternal(AITypeNode.BaseType, AINode);
        }

        /// <summary>
        /// Adds an Element to the collection
        /// </summary>
        /// <param name="AITypeNode">Element type</param>
        /// <param name="AINode">Element</param>
        private void AddToList(Type AITypeNode, TypeBase AINode)
        {
            IList tList = AcquireList(AITypeNode);
            tList.Add(AINode);
        }

        /// <summary>
        /// Acquire a list from the collection for a given element type
        /// </summary>
        /// <param name="AITypeNode">Element type which the element will be added to list</param>
        /// <returns>The list of elements for the type requested</returns>
        private IList AcquireList(Type AITypeNode)
        {
            if(!_dKeyedElementLists.ContainsKey(AITypeNode))
            {
                // The list is typed to the key itself, so List<T>.Add rejects any element not
                // assignable to that key.
                _dKeyedElementLists.Add(AITypeNode, Activator.CreateInstance(typeof(List<>).MakeGenericType(new Type[] {AITypeNode})));
            }

            return (IList)_dKeyedElementLists[AITypeNode];
        }

        /// <summary>
        /// Retrieves a list of a collection
        /// </summary>
        /// <param name="AIListKey">Dictionary Key which contains the list</param>
        /// <param name="AITypeNode">Element type expected to be into the list</param>
        /// <returns>List based by key and type</returns>
        private IList RetrieveList(Type AIListKey, Type AITypeNode)
        {
            if(!_dKeyedElementLists.ContainsKey(AIListKey))
                return null;

            return (IList)_dKeyedElementLists[AIListKey];
        }

        /// <summary>
        /// Get Elements into the collection 
        /// </summary>
        /// <typeparam name="TypeElement">Type of Element subscripted in a generic collection</typeparam>
        /// <param name="AITypeElement">Type of Element to be returned</param>
        /// <param name="AIExactTypeMatch">true if primarily subscripted element should be returned and not those also applicable to derivates</param>
        /// <returns>Elements within the collection</returns>
        private TypeElement[] GetElementsInternal<TypeElement>(Type AITypeElement, bool AIExactTypeMatch) where TypeElement: TypeBase
        {
            if(AITypeElement == null)
                throw new ArgumentNullException("AITypeElement");

            if(AIExactTypeMatch && (typeof(TypeElement) != AITypeElement))
                throw new ArgumentException("AITypeElement");

            if(!typeof(TypeElement).IsAssignableFrom(AITypeElement))
                throw new ArgumentException("AITypeElement");

            IList tList = RetrieveList(AITypeElement, typeof(TypeElement));

            if(tList == null)
                return new TypeElement[0];

            List<TypeElement> lListToReturn = new List<TypeElement>();

            // The stored list has the element type of its key, which may be narrower than
            // TypeElement. Items are therefore copied one at a time rather than the list being
            // cast.
            foreach(object tObj in tList)
            {
                lListToReturn.Add((TypeElement)tObj);
            }

            return lListToReturn.ToArray();
        }

        /// <summary>
        /// Get elements based by type key 
        /// </summary>
        /// <typeparam name="TypeNode">Element type</typeparam>
        /// <param name="AIKey">Key type to be used into the dictionary key</param>
        /// <returns>A copy of the collection of the elements within the type key</returns>
        private TypeNode[] GetElementsInternal<TypeNode>(Type AIKey) where TypeNode: TypeBase
        {
            IList tList = RetrieveList(AIKey, typeof(TypeNode));

            // Both callers pass typeof(TypeNode) as the key, so the stored list is a
            // List<TypeNode>. The cast yields null only when no list exists.
            List<TypeNode> lListToReturn = tList as List<TypeNode>;

            if(lListToReturn == null)
                return new TypeNode[0];

            // ToArray returns a copy, so callers cannot change the stored lists.
            return lListToReturn.ToArray();
        }
	}
}
