// The framework goes by three names (CocoPlay, TallenorPlay, ZenmeNia) and its types by two
// (CocoX, TallenorX): each type is written once under its Coco name and reached here by the others.
// Some files import only CocoPlay or TallenorPlay, so the framework's namespace is reached from every file.
global using ZenmeNia;
global using Game;
global using TallenorSceneID = ZenmeNia.CocoSceneID;
global using TallenorStoreID = ZenmeNia.CocoStoreID;
global using TallenorAudio = ZenmeNia.CocoAudio;
global using TallenorFlurry = ZenmeNia.CocoFlurry;
global using TallenorLoad = ZenmeNia.CocoLoad;
global using TallenorWait = ZenmeNia.CocoWait;
global using TallenorRay = ZenmeNia.CocoRay;
global using TallenorData = ZenmeNia.CocoData;
global using TallenorMainController = ZenmeNia.CocoMainController;
global using TallenorUIDragButton = ZenmeNia.CocoUIDragButton;
global using TallenorStoreUpdateStateSignal = ZenmeNia.CocoStoreUpdateStateSignal;
global using TallenorRoot = CocoPlay.CocoRoot;
global using CocoRoot = CocoPlay.CocoRoot;
global using TallenorRoleControl = ZenmeNia.CocoRoleControl;
global using TallenorRoleEntity = ZenmeNia.CocoRoleEntity;
global using TallenorRoleBoneID = ZenmeNia.CocoRoleBoneID;
global using TallenorRoleRendererID = ZenmeNia.CocoRoleRendererID;
global using TallenorDressItemLoader = ZenmeNia.CocoDressItemLoader;
global using TallenorDressItemHolder = ZenmeNia.CocoDressItemHolder;
global using TallenorRoleDressItemHolder = ZenmeNia.CocoRoleDressItemHolder;
global using TallenorDressItemModelSet = ZenmeNia.CocoDressItemModelSet;
global using TallenorDressCoverLayer = ZenmeNia.CocoDressCoverLayer;
global using TallenorGenericPopupBase = ZenmeNia.CocoGenericPopupBase;

namespace TallenorPlay
{
    internal static class NamespaceMarker { }
}
