/*
 * Registers an EntityObserver of WardrobeEntity as a service, with no members of its own.
 */
using Model;

[Service(typeof(WardrobeObserver))]
public class WardrobeObserver:EntityObserver<WardrobeEntity>
{
    public WardrobeObserver()
    {
    }
}
