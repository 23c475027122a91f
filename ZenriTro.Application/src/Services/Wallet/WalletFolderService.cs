/*
 * Manages wallet folders by passing create, read, rename, delete and refresh operations to a
 * folder repository. Reads return WalletFolderDto objects holding only Id and Name, while AddAsync
 * returns the created entity itself. A missing id makes DeleteAsync and UpdateAsync throw but
 * makes GetByIdAsync return null.
 */
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Repository;
using ZenriTro.Domain;
using ZenriTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Storage.Storage;

namespace ZenriTro.Application.Services.Wallet
{
    internal class WalletFolderService : IWalletFolderService
    {

        private readonly ILocalStorageService _storage;
        private readonly IWalletFolderRepository _folderRepo;

        public WalletFolderService(ILocalStorageService storageService, IWalletFolderRepository folderRepo)
        {
            _storage = storageService;
            _folderRepo = folderRepo;
        }

        

        public async Task<WalletFolder> AddAsync(string name)
        {
            // A name that is null, empty or only whitespace, such as "  ", is rejected with
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            WalletFolder walletFolder = new WalletFolder()
            {
                Name = name,
            };
            await _folderRepo.AddAsync(walletFolder, true);

            return walletFolder;
        }

        public async Task DeleteAsync(int id)
        {
            // The folder is loaded first so that the entity itself can be passed to RemoveAsync.
            var folder = await _folderRepo.FindByIdAsync(id);
            if (folder is null)
                throw new Exception($"WalletFolder not found with id: {id}");

            await _folderRepo.RemoveAsync(folder, true);
        }

        public async Task<List<WalletFolderDto>> GetAllAsync()
        {
            var entities = await _folderRepo.GetAllAsync();
            // Each entity is mapped to a new DTO with Id and Name; an empty repository yields an
            // empty list.
            return entities.Select(x => new WalletFolderDto { Id = x.Id, Name = x.Name }).ToList();
        }

        public async Task<WalletFolderDto?> GetByIdAsync(int id)
        {
            // No match gives null rather than an exception.
            var entity = await _folderRepo.FirstOrDefaultAsync(x => x.Id == id);
            if (entity is null)
                return null;

            return new WalletFolderDto { Id = entity.Id, Name = entity.Name };
        }

        public async Task RefreshData()
        {
            await _folderRepo.RefreshAsync();
        }

        public async Task UpdateAsync(int id, string name)
        {
            // The folder is loaded first so that only its Name changes before it is saved.
            var folder = await _folderRepo.FindByIdAsync(id);
            if (folder is null)
                throw new Exception($"WalletFolder not found with id: {id}");

            folder.Name = name;
            await _folderRepo.UpdateAsync(folder, true);
        }
    }
}
