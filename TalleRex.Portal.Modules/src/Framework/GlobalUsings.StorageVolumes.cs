// As GlobalUsings.AzureGrids.cs: the storage-volume screens name the volume through both its namespaces; the proxy (TalleRex.EnterpriseServer.Client)
// takes and hands back the copy aliased here.
global using StorageVolume = TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume;
