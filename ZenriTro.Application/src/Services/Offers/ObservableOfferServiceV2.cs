using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Collections.Generic;
using XRPL_Helper.Extensions;
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Services.Xrpl;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Images.Ex.Services;
using WalletContentService.Api.Interfaces;
using System.Collections.Concurrent;
using ZenriTro.Application.Services.Tickets;

namespace ZenriTro.Application.Services.Offers
{
    /// <summary>
    /// Сервис работы с офферами
    /// Обобщённый контейнер офферов OfferListDto<T>, где
    /// T: модель оффера для отображения
    /// </summary>
    internal sealed class ObservableOfferServiceV2<T> : IObservableOfferServiceV2, IDisposable where T : class, new()
    {
        #region services 
        private readonly IXrplClientService _xrplService;
        private readonly IOfferHelperService _offerHelperService;
        private readonly ICoinIconsService _tokenIconApiService;
        private readonly ImageService _imageService;
        private readonly ILogger<ObservableTicketService<T>> _logger;
        #endregion services ==========================================================================

        #region private fields 
        /// <summary>
        /// Конкретный кошелёк для просмотра существующих офферов
        /// </summary>
        private readonly string _account;
        /// <summary>
        /// Эмитент валюты для просмотра существующих офферов
        /// </summary>
        private readonly string _issuer;
        /// <summary>
        /// Конкретная валюта для просмотра существующих офферов
        /// </summary>
        private readonly string _currency;
        /// <summary>
        /// Метод обёртывания Entity -> DTO - общий для офферов
        /// </summary>
        private Action<T, OfferDetailsDto> _mapper;
        /// <summary>
        /// Контейнер для хранения разных типов моделей IEnumerable<T>
        /// </summary>
        private OfferListDto<T> _model;
        /// <summary>
        /// Токен отмены загрузки
        /// </summary>
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Индекс оффера по Sequence 
        /// </summary>
        private Dictionary<uint, T> _modelIndex = new Dictionary<uint, T>();
        #endregion private fields =====================================================================

        #region constructor/destructor 
        public ObservableOfferServiceV2(
            IServiceProvider sp,
            string account,
            string issuer,
            string currency,
            OfferListDto<T> model, 
            Action<T, OfferDetailsDto> mapper,
            CancellationToken cancellationToken)
        {
            _xrplService = sp.GetRequiredService<IXrplClientService>();
            _offerHelperService = sp.GetRequiredService<IOfferHelperService>();
            _imageService = sp.GetRequiredService<ImageService>();
            _tokenIconApiService = sp.GetRequiredService<ICoinIconsService>();
            _logger = sp.GetRequiredService<ILogger<ObservableTicketService<T>>>();

            _account = account ?? throw new ArgumentNullException("account is required");
            _currency = currency == null ? null : currency.CurrencyReadableName();
            _issuer = issuer;
            _model = model ?? throw new ArgumentNullException("model is required");
            _mapper = mapper ?? throw new ArgumentNullException("mapper is required");
            _cancellationToken = cancellationToken;

            Subscribe();
        }
        #endregion constructor/destructor =============================================================

        /// <summary>
        /// Вызывается один раз в момент переключения кошелька
        /// </summary>
        public async Task BeginReceiveDataAsync()
        {
            // Loads the account's existing offers once, keeping only those that pass the currency
            // filter; each is mapped into a new T and indexed by its Sequence so later events can
            // find it.
            foreach (var offer in (await _xrplService.AllAccountObjects(
                    _account, XrplObjectType.offer.ToString(), false, _cancellationToken))
                .Select(c => c as LOOffer).Where(IsCurrentCurrencyOffer))
            {
                var details = _offerHelperService.ToDto(offer);
                // An offer that a create or partial-fill event indexed while the load ran is mapped
                // onto its listed item, so it stays listed once.
                if (_modelIndex.TryGetValue(offer.Sequence, out var listed))
                {
                    _mapper(listed, details);
                    continue;
                }
                var item = new T();
                _mapper(item, details);
                _model.Items.Add(item);
                _modelIndex.Add(offer.Sequence, item);
                _model.SetIsLoaded();
            }

            // Also called after the loop so the model is marked loaded when the account has no
            // matching offers at all.
            _model.SetIsLoaded();
            // Not awaited, so the load returns before change listeners finish and their exceptions
            // are not observed here.
            _model.HasChangedAsync();
        }

        public void Dispose()
        {
            Unsubscribe();
        }

        #region private methods 
        /// <summary>
        /// Определяет принадлежит ли валютная пара офферу.
        /// Если не задан _currency, то происходит обработка любых офферов.
        /// </summary>
        private bool IsCurrentCurrencyOffer(LOOffer offer)
        {
            if (_currency == null)
                return true; // не задан фильтр

            // An offer matches when either side carries the filtered currency from the filtered
            // issuer. _currency was normalised by CurrencyReadableName in the constructor, so it
            // is compared against CurrencyValidName.
            if ((offer.TakerPays.Issuer == _issuer && offer.TakerPays.CurrencyValidName == _currency)
                || (offer.TakerGets.Issuer == _issuer && offer.TakerGets.CurrencyValidName == _currency))
                return true;

            // With no issuer set, any offer that has XRP on either side also matches, whatever the
            // currency name.
            return _issuer == null
                    && (offer.TakerPays.IsXrp() || offer.TakerGets.IsXrp());
        }

        /// <summary>
        /// Подписка на события сервиса
        /// </summary>
        private void Subscribe()
        {
            // Handlers are attached in the constructor and detached only by Dispose; an instance
            // that is never disposed keeps receiving ledger events.
            _xrplService.AccountNotifier.OnOfferCancel += OnOfferCancelResponse;
            _xrplService.AccountNotifier.OnOfferCancelInCreate += OnOfferCancelInCreateResponse;
            _xrplService.AccountNotifier.OnOfferFilled += OnOfferFilledResponse;
            _xrplService.AccountNotifier.OnOfferPartialFilled += OnPartialFilledResponse;
            _xrplService.AccountNotifier.OnOfferCreate += OnOfferCreateResponse;
        }

        /// <summary>
        /// Отписка от событий сервиса
        /// </summary>
        private void Unsubscribe()
        {
            _xrplService.AccountNotifier.OnOfferCancel -= OnOfferCancelResponse;
            _xrplService.AccountNotifier.OnOfferCancelInCreate -= OnOfferCancelInCreateResponse;
            _xrplService.AccountNotifier.OnOfferFilled -= OnOfferFilledResponse;
            _xrplService.AccountNotifier.OnOfferPartialFilled -= OnPartialFilledResponse;
            _xrplService.AccountNotifier.OnOfferCreate -= OnOfferCreateResponse;
        }

        private async Task OnOfferCreateResponse(LOOffer offer)
        {
            if (!IsCurrentCurrencyOffer(offer))
                return;
            await AddOffer(offer);
            _model.HasChangedAsync();

        }
        private async Task OnPartialFilledResponse(LOOffer offer)
        {
            if (!IsCurrentCurrencyOffer(offer))
                return;
            // A partial fill for an offer not yet in the index adds it, so offers missed by the
            // initial load still appear.
            if (_modelIndex.TryGetValue(offer.Sequence, out var dto))
            {
                var detailsDto = _offerHelperService.ToDto(offer);
                // Maps fresh details onto the existing item in place; the item's position in Items
                // stays the same.
                _mapper(dto, detailsDto);
            }
            else
            {
                await AddOffer(offer);
            }
            // Not awaited, unlike the fill and cancel handlers.
            _model.HasChangedAsync();
        }
        private async Task OnOfferFilledResponse(LOOffer offer)
        {
            if (!IsCurrentCurrencyOffer(offer))
                return;

            // Removal by Sequence; an unknown Sequence leaves the list untouched but still raises
            // a change.
            RemoveOffer(offer.Sequence);
            await _model.HasChangedAsync();
        }
        /// <summary>
        /// отменить, вобрано в OfferCreate
        /// </summary>
        private async Task OnOfferCancelInCreateResponse(LOOffer offer)
        {
            if (!IsCurrentCurrencyOffer(offer))
                return;

            RemoveOffer(offer.Sequence);
            await _model.HasChangedAsync();
        }
        /// <summary>
        /// Cancel responses skip the currency filter; removal only hits offers already indexed, so
        /// offers outside the filter are never affected.
        /// </summary>
        private async Task OnOfferCancelResponse(OfferCancelResponse response)
        {
            RemoveOffer(response.OfferSequence);
            await _model.HasChangedAsync();
        }

        private async Task AddOffer(LOOffer offer) 
        {
            var details = _offerHelperService.ToDto(offer);
            // An offer already indexed, by the load or a partial fill, is mapped onto its listed
            // item instead of being listed twice.
            if (_modelIndex.TryGetValue(details.Sequence, out var listed))
            {
                _mapper(listed, details);
                return;
            }
            var item = new T();
            _mapper(item, details);
            _model.Items.Add(item);
            // Indexed by the DTO's Sequence while the other paths use offer.Sequence; both must
            // agree for later updates and removals to find the item.
            _modelIndex.Add(details.Sequence, item);
        }
        private void RemoveOffer(uint sequence)
        {
            // Removes from both Items and the index together so the two stay in step.
            if (_modelIndex.TryGetValue(sequence, out var item))
            {
                _model.Items.Remove(item);
                _modelIndex.Remove(sequence);
            }
        }
        #endregion private methods  ===================================================================
    }
}
