
%--NETWORK_SIZE--
logSize = %--LOG_SIZE--;
end

function OPTS = i_waitbar2(OPTS)
% advances the progress by one step
OPTS.step = OPTS.step + 1;
end
