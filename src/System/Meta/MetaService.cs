/*
 * Caches one Container per Type for the life of the process and hands it out prepared.
 * GetContainer and PrepareTypeMembers both make sure type and member attributes have been
 * processed, so the returned handlers already hold all their handles. PrepareType processes only
 * type attributes.
 */
using System;
using System.Collections.Generic;
using System.Meta.Impls;
using System.Meta.Interfaces;

namespace System.Meta
{
    public static class MetaService
    {
        private static Dictionary<Type, Container> m_containers = new Dictionary<Type, Container>();

        public static IContainer GetContainer( Type _type )
        {
            var container = GetOrCreateContainer( _type );
            container.PrepareType();
            container.PrepareMembers();
            return container;
        }

        public static void PrepareType( Type _type )
        {
            var container = GetOrCreateContainer( _type );
            container.PrepareType();
        }

        public static void PrepareTypeMembers( Type _type )
        {
            var container = GetOrCreateContainer( _type );
            container.PrepareType();
            container.PrepareMembers();
            return;
        }

        private static Container GetOrCreateContainer( Type _type )
        {
            Container container;
            // This lock covers only the lookup and insert; processing runs afterwards under each
            // container's own lock.
            lock ( m_containers )
            {
                if ( !m_containers.TryGetValue( _type, out container ) )
                {
                    container = new Container( _type );
                    m_containers.Add( _type, container );
                }
            }
            return container;
        }

    }
}
