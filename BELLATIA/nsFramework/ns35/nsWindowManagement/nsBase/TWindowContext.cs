/*
 * Keeps a lock-guarded list of window entities and passes messages to them on the dispatcher
 * thread of the context. AddEntity creates an entity by type name through reflection, passing the
 * context as the last constructor argument; it does not add the entity to the list itself, which
 * happens only through Append. SendAsyncMessage queues delivery and returns, while SendSyncMessage
 * waits until every entity has received the message. GetEntity looks an entity up by its instance
 * name.
 */
using System;
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase
{
    using System.Windows.Threading;

    public class TWindowContext : DispatcherObject
    {
        private object _oLock_lEntities;
        private List<TWindowEntityBase> _lEntities;
        private TWindowContentMessageTrace _wcmTrace;


        /// <summary>
        /// Delivery holds the list lock while calling each entity, so Append or Remove called from
        /// inside Dispatch on the same thread would change the list during enumeration, which the
        /// list enumerator rejects with InvalidOperationException.
        /// </summary>
        private void DeliverMessage(TWindowContentMessage AIMessage)
        {
            //All Entities erfragen:
            lock (_oLock_lEntities)
            {
                //Die Message an alle Entities liefern:
                foreach (TWindowEntityBase entity in _lEntities)
                {
                    entity.Dispatch(AIMessage);
                }
            }
        }

        internal void Append(TWindowEntityBase AIWindowEntity)
        {
            if (AIWindowEntity == null)
            {
                throw new ArgumentNullException("AIWindowEntity");
            }

            lock (_oLock_lEntities)
            {
                // An entity may be in the list only once; a second Append of it throws instead of
                // adding a duplicate.
                if (_lEntities.Contains(AIWindowEntity))
                {
                    throw new InvalidOperationException(TWindowContextRES.Exception_TryAddExistingEntity);
                }
                _lEntities.Add(AIWindowEntity);
            }
        }
        internal void Remove(TWindowEntityBase AIWindowEntity)
        {
            if (AIWindowEntity == null)
            {
                throw new ArgumentNullException("AIWindowEntity");
            }

            lock (_oLock_lEntities)
            {
                // Removing an entity that is not in the list is a no-op.
                if (!_lEntities.Contains(AIWindowEntity))
                {
                    return;
                }

                _lEntities.Remove(AIWindowEntity);
            }
        }



        public TWindowContext()
        {
            _lEntities = new List<TWindowEntityBase>();
            _oLock_lEntities = new object();
            _wcmTrace = new TWindowContentMessageTrace();
        }




        /// <summary>
        /// Null arguments become an empty array, so the constructor then gets only the context.
        /// Example: arguments { "a", 5 } look for a constructor taking (string, int,
        /// TWindowContext). Type.GetType returns null for an unknown name, which is turned into an
        /// exception here. Every failure, including those thrown inside, is rethrown wrapped in a
        /// new exception with the creation message and the original as inner exception.
        /// </summary>
        public TWindowEntityBase AddEntity(string AIStrongName, object[] AIArgs)
        {
            if (string.IsNullOrEmpty(AIStrongName))
            {
                throw new ArgumentNullException("AIStrongName");
            }
            if (AIArgs == null)
            {
                AIArgs = new object[0];
            }

            try
            {
                lock (_oLock_lEntities)
                {
                    //Type des WindowEntry ermitteln:
                    Type entityType = Type.GetType(AIStrongName);
                    if (entityType == null)
                    {
                        throw new Exception(string.Format(TWindowContextRES.Exception_EntityTypeNotFound, AIStrongName));
                    }

                    //Instanz des gefundenen Types erzeugen:
                    List<object> alArgs = new List<object>();
                    alArgs.AddRange(AIArgs);
                    //Der letzte Parameter ist der WindowContext:
                    alArgs.Add(this);
                    // The cast gives null when the created object does not derive from
                    // TWindowEntityBase.
                    TWindowEntityBase entity = Activator.CreateInstance(entityType, alArgs.ToArray()) as TWindowEntityBase;
                    if (entity == null)
                    {
                        throw new Exception(string.Format(TWindowContextRES.Exception_CoudNotCreateEntity, AIStrongName));
                    }

                    return entity;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(TWindowContextRES.Exception_CoudNotCreateEntity, AIStrongName), e);
            }
        }
        public TWindowEntityBase GetEntity(string AIInstanceName)
        {
            if (string.IsNullOrEmpty(AIInstanceName))
            {
                throw new ArgumentNullException("AIInstanceName");
            }

            lock (_oLock_lEntities)
            {
                foreach (TWindowEntityBase entity in _lEntities)
                {
                    // The first entity with a matching name wins, compared case-sensitively.
                    if (entity.InstanceName == AIInstanceName)
                    {
                        return entity;
                    }
                }
            }

            // A missing name throws rather than returning null.
            throw new InvalidOperationException(string.Format(TWindowContextRES.Exception_EntityInstanceNameNotFound, AIInstanceName));

        }

        public void SendAsyncMessage(TWindowContentMessage AIMessage)
        {
            if (AIMessage == null)
            {
                throw new ArgumentNullException("AIMessage");
            }

            Action deliverMessage = delegate
            {
                this.DeliverMessage(AIMessage);
            };

            // BeginInvoke queues delivery on the dispatcher of the thread that created the context
            // and returns at once, so the message arrives later.
            this.Dispatcher.BeginInvoke(deliverMessage);
        }
        public void SendSyncMessage(TWindowContentMessage AIMessage)
        {
            if (AIMessage == null)
            {
                throw new ArgumentNullException("AIMessage");
            }

            Action deliverMessage = delegate
            {
                this.DeliverMessage(AIMessage);
            };

            // Invoke blocks the caller until every entity has received the message on the
            // dispatcher thread.
            this.Dispatcher.Invoke(deliverMessage);
        }
    }
}
