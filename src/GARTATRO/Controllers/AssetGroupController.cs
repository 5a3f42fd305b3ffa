/*
 * Gives read access to asset groups by passing each request to the repository supplied at
 * construction; a null repository throws immediately.
 */
using System;
using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
  public class AssetGroupController
  {
    private readonly AssetGroupRepository _assetGroupRepository;

    public AssetGroupController(AssetGroupRepository assetGroupRepository)
    {
      _assetGroupRepository = assetGroupRepository ?? throw new ArgumentException();
    }

    public List<AssetGroup> GetAssetGroups()
    {
      return _assetGroupRepository.GetAssetGroups();
    }

    public AssetGroup GetAssetGroup(int id)
    {
      return _assetGroupRepository.GetAssetGroup(id);
    }
  }
}
