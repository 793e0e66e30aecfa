/// <summary>
/// The config data of one package module; PurchasePackageFactory builds the module from it.
/// </summary>
public interface IModuleDataObject
{
}
