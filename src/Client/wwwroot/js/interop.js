window.dimensions = (function () {
    let registered = false;
    return {
        getDimensions: () => ({ width: window.innerWidth, height: window.innerHeight }),
        registerResizeCallback: () => {
            if (registered) return;
            registered = true;
            window.addEventListener('resize', () => DotNet.invokeMethodAsync('Client', 'OnBrowserResize'));
        }
    };
})();

window.appScroll = {
    Disable: () => { document.body.style.overflow = 'hidden'; },
    Enable: () => { document.body.style.overflow = ''; }
};

window.Services = {
    addTooltips: () => {
        document.querySelectorAll('[data-tooltip]:not([title])')
            .forEach(el => el.setAttribute('title', el.getAttribute('data-tooltip')));
    }
};

window.WalletService = {
    addTokenToWallet: (address, symbol, decimals, image) => {
        const options = { address, symbol, decimals };
        if (image) options.image = image;
        if (!window.ethereum) return null;
        return window.ethereum.request({ method: 'wallet_watchAsset', params: { type: 'ERC20', options } })
            .catch(e => DotNet.invokeMethodAsync('Client', 'HandleJsInteropException', JSON.stringify({ code: e.code, message: e.message, data: e.data })))
            .then(() => null);
    }
};

window.ExcelService = {
    saveAsFile: (name, base64) => {
        const bytes = Uint8Array.from(atob(base64), c => c.charCodeAt(0));
        const url = URL.createObjectURL(new Blob([bytes], { type: 'application/vnd.openxmlformats-officedocument.spreadsheetml.sheet' }));
        const link = document.createElement('a');
        link.href = url;
        link.download = name;
        document.body.appendChild(link);
        link.click();
        link.remove();
        URL.revokeObjectURL(url);
    }
};

window.LeaderboardSelect = {
    activateSelect: () => {
        const options = document.querySelector('.leaderboard-options-container');
        if (!options) return;
        options.classList.toggle('active');
        options.onclick = () => options.classList.remove('active');
    }
};

window.CarouselImplement = (step, showArrows) => {
    document.querySelectorAll('.slider').forEach(slider => {
        const list = slider.querySelector('.slider-list');
        const track = slider.querySelector('.slider-track');
        const arrows = slider.querySelector('.nft-asset-slider-arrows');
        if (!list || !track || !arrows) return;
        arrows.style.display = showArrows ? '' : 'none';
        const move = direction => {
            const item = track.firstElementChild;
            const width = item ? item.getBoundingClientRect().width : list.clientWidth;
            list.scrollBy({ left: direction * step * width, behavior: 'smooth' });
        };
        arrows.querySelector('.btn-prev-arrow').onclick = () => move(-1);
        arrows.querySelector('.btn-next-arrow').onclick = () => move(1);
    });
};
